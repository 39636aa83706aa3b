using System;
using Newtonsoft.Json.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Brush = Microsoft.Maui.Controls.Brush;
using View = Microsoft.Maui.Controls.View;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// Style border View.
    /// </summary>
    /// <seealso cref="View"/>
    public class StyledBorderView : Border
    {
        /// <inheritdoc/>
        public StyledBorderView()
        {
            // This control doesn't support the underlying Border core support for creating
            // a border that surrounds the control or that has a border around the content
            // of the control. Our styled control will use its own logic for the creation
            // of the border, where the width and color of the border are specified in
            // their own properties.
            StrokeThickness = 0.0;
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged( [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null )
        {
            // Mapping waits until the view is attached to a window, since on Android it bails out
            // until one exists.
            if ( propertyName == nameof( StyledBorderView.Window ) && Window != null )
            {
                MapToBorderInternal();
            }

            base.OnPropertyChanged( propertyName );
        }

        /// <summary>
        /// Gets or sets the corner radius.
        /// </summary>
        /// <value>
        /// The corner radius.
        /// </value>
        public CornerRadius CornerRadius
        {
            get => ( CornerRadius ) GetValue( CornerRadiusProperty );
            set => SetValue( CornerRadiusProperty, value );
        }

        /// <summary>
        /// The corner radius property
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create( nameof( CornerRadius ), typeof( CornerRadius ), typeof( StyledBorderView ), new CornerRadius(), BindingMode.OneWay,
                propertyChanged: MapToBorder );

        /// <summary>
        /// Gets or sets the width of the border.
        /// </summary>
        /// <value>
        /// The width of the border.
        /// </value>
        public double BorderWidth
        {
            get => ( double ) GetValue( BorderWidthProperty );
            set => SetValue( BorderWidthProperty, value );
        }

        /// <summary>
        /// The border width property
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create( nameof( BorderWidth ), typeof( double ), typeof( StyledBorderView ), 0.0, BindingMode.OneWay,
                propertyChanged: MapToBorder );

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public Color BorderColor
        {
            get => ( Color ) GetValue( BorderColorProperty );
            set => SetValue( BorderColorProperty, value );
        }

        /// <summary>
        /// The border color property
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create( nameof( BorderColor ), typeof( Microsoft.Maui.Graphics.Color ), typeof( StyledBorderView ), null, BindingMode.OneWay,
                propertyChanged: MapToBorder, defaultValueCreator: bo =>
                {
                    // A factory default means an unset BorderColor still draws as light grey
                    // instead of null.
                    return Color.FromArgb( "#c1c1c1" );
                } );

        /// <summary>
        /// Gets or sets a value indicating whether the border has a shadow.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has shadow; otherwise, <c>false</c>.
        /// </value>
        public bool HasShadow
        {
            get => ( bool ) GetValue( HasShadowProperty );
            set => SetValue( HasShadowProperty, value );
        }

        /// <summary>
        /// The has shadow property
        /// </summary>
        public static readonly BindableProperty HasShadowProperty =
            BindableProperty.Create( nameof( HasShadow ), typeof( bool ), typeof( StyledBorderView ), false, BindingMode.OneWay );

        /// <summary>
        /// Gets or sets the elevation.
        /// </summary>
        /// <value>
        /// The elevation.
        /// </value>
        public int Elevation
        {
            get => (int)GetValue( ElevationProperty );
            set => SetValue( ElevationProperty, value );
        }

        /// <summary>
        /// The Elevation property
        /// </summary>
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create( nameof( Elevation ), typeof( int ), typeof( StyledBorderView ), null, BindingMode.OneWay );

        private static void MapToBorder( BindableObject bindable, object oldValue, object newValue )
        {
            var styleBorderView = ( StyledBorderView ) bindable;
            styleBorderView.MapToBorderInternal();
        }

        private void MapToBorderInternal()
        {
            if ( OperatingSystem.IsAndroid() )
            {
                // On Android, changes made before attachment are skipped; the Window property
                // change re-applies them later.
                if ( Window == null )
                {
                    return;
                }

                // On Android, queue the update so that it runs after the layout
                // has been updated.
                Dispatcher.Dispatch( () =>
                {
                    StrokeThickness = BorderWidth;
                    Stroke = new SolidColorBrush( BorderColor );
                    StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                    {
                        CornerRadius = CornerRadius
                    };
                } );
                return;
            }

            // All three stroke values are rebuilt together, so a change to any one property
            // re-applies all of them.
            StrokeThickness = BorderWidth;
            Stroke = new SolidColorBrush( BorderColor );
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = CornerRadius
            };
        }
    }
}
