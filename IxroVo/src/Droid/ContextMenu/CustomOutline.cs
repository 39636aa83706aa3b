using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using IxroVo.Cms;
using static Android.Graphics.Paint;

using Math = System.Math;
using RockColor = Microsoft.Maui.Graphics.Color;

namespace IxroVo.Droid.ContextMenu
{
    /// <summary>
    /// The size is fixed when this is constructed, so a new instance is needed whenever the view's
    /// size changes.
    /// </summary>
    class CustomOutline : ViewOutlineProvider
    {
        private Context _context;
        private int _width;
        private int _height;
        private Preview _preview;

        public CustomOutline(Context context, int width, int height, Preview preview)
        {
            _context = context;
            _width = width;
            _height = height;
            _preview = preview;
        }

        public override void GetOutline(View view, Outline outline)
        {
            // Without a preview there is no shape, so clip to the full rectangle.
            if (_preview == null)
            {
                outline.SetRect(0, 0, _width, _height);
                return;
            }

            // Get the density that Android will use when drawing the path
            float density = _context.Resources.DisplayMetrics.Density;

            // Calculate the bounds of just the content of the preview. We need to remove the
            // padding because the draw path already has the padding baked into it and this
            // is used for clipping the output.
            var contentBounds = new Microsoft.Maui.Graphics.Rect(_preview.Padding.Left, _preview.Padding.Top, _width / density - _preview.Padding.HorizontalThickness, _height / density - _preview.Padding.VerticalThickness);

            // Create a new path with the same dimensions as the underlying bitmap so that the
            // outline matches the full image and not some stretched version.
            var path = _preview.VisiblePath.PathForBounds(contentBounds);
            // The path is built in dp and scaled by density into pixels. For example, a 300 px
            // width at density 2 with 10 dp padding on each side gives a 130 dp content width.
            var outlinePath = path.AsAndroidPath(0, 0, density, density);

            outline.SetPath(outlinePath);
        }
    }
}
