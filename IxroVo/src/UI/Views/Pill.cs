/*
 * A border that redraws its outline as a rounded rectangle on every measure pass, with a corner
 * radius of half its smaller side, so it renders as a pill or a circle.
 */
#nullable enable
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using System;
using Microsoft.Maui.Controls.Shapes;

namespace IxroVo.UI.Views;
internal class Pill : Border
{
    protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
    {
        Size size = base.MeasureOverride( widthConstraint, heightConstraint );

        var value = Math.Min( size.Width, size.Height );

        // For example, a 120 by 33.7 measure gives Math.Min 33.7, floored to 33, so the radius is
        // 16.5.
        UpdateCornerRadius( Math.Floor( value ) / 2 );

        DesiredSize = size;

        return DesiredSize;
    }

    private void UpdateCornerRadius( double radius )
    {
        StrokeShape = new RoundRectangle { CornerRadius = radius };
    }
}
