using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.UI.Views.NotificationMessageList
{
    /// <summary>
    /// Displays either an icon or a count inside a colored circle.
    /// </summary>
    public class IconCountView : AbsoluteLayout
    {
        #region Value Converters

        /// <summary>
        /// The converter that converts a color string from <see cref="RockColor"/> and returns the light background color.
        /// </summary>
        private static readonly IValueConverter _backgroundColorConverter
            = new CustomValueConverter<string, Color>( ( baseColor ) =>
            {
                // The bound Color string is turned into the light-scheme pair, and the background
                // half fills the circle. The foreground converter uses the same pair, so the text
                // and icon stay readable against it.
                return RockColor.CalculateColorPair( new RockColor( baseColor ), IxroVo.Enums.ColorScheme.Light )
                    .BackgroundColor
                    .ToMauiColor();
            } );

        /// <summary>
        /// The converter that converts a color string from <see cref="RockColor"/> and returns the light foreground color.
        /// </summary>
        private static readonly IValueConverter _foregroundColorConverter
            = new CustomValueConverter<string, Color>( ( baseColor ) =>
            {
                return RockColor.CalculateColorPair( new RockColor( baseColor ), IxroVo.Enums.ColorScheme.Light )
                    .ForegroundColor
                    .ToMauiColor();
            } );

        /// <summary>
        /// The converter that converts the count to an icon visibility.
        /// </summary>
        private static readonly IValueConverter _iconVisibleConverter
            = new CustomValueConverter<int, bool>( count => count <= 1 );

        /// <summary>
        /// The converter that converts the count to a count visibility.
        /// </summary>
        private static readonly IValueConverter _countVisibleConverter
            = new CustomValueConverter<int, bool>( count => count > 1 );

        /// <summary>
        /// The converter that converts the count number into a text value.
        /// </summary>
        private static readonly IValueConverter _countTextConverter
            = new CustomValueConverter<int, string>( count => count.ToString() );

        #endregion

        #region Constructors

        public IconCountView()
        {
            ConfigureContent();
        }

        #endregion

        #region Methods

        private void ConfigureContent()
        {
            // The white 3-unit stroke outlines the circle, for example where it overlays other
            // content.
            var backgroundEllipse = new Ellipse
            {
                Stroke = Colors.White,
                StrokeThickness = 3.0,
                WidthRequest = 24.0,
                HeightRequest = 24.0
            };
            backgroundEllipse.SetBinding( Shape.FillProperty, "Color", converter: _backgroundColorConverter );
            // Children are added in drawing order: the circle first, then the icon and the label
            // layered on top of it at the same 24x24 size.
            Children.Add( backgroundEllipse );

            var icon = new Icon
            {
                WidthRequest = 24.0,
                HeightRequest = 24.0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            icon.SetBinding( Label.TextColorProperty, "Color", converter: _foregroundColorConverter );
            // The bindings rely on the inherited binding context exposing Color, IconCssClass and
            // Count. For example, Count 5 hides the icon and shows "5".
            icon.SetBinding( Icon.IconClassProperty, nameof( NotificationMessageBagViewModel.IconCssClass ) );
            icon.SetBinding( VisualElement.IsVisibleProperty, nameof( NotificationMessageBagViewModel.Count ), converter: _iconVisibleConverter );
            Children.Add( icon );

            var countLabel = new Label
            {
                WidthRequest = 24.0,
                HeightRequest = 24.0,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            countLabel.SetBinding( Label.TextColorProperty, "Color", converter: _foregroundColorConverter );
            countLabel.SetBinding( Label.TextProperty, nameof( NotificationMessageBagViewModel.Count ), converter: _countTextConverter );
            countLabel.SetBinding( VisualElement.IsVisibleProperty, nameof( NotificationMessageBagViewModel.Count ), converter: _countVisibleConverter );

            Children.Add( countLabel );
        }

        #endregion
    }
}
