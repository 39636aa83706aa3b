using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

using IxroVo.UI;
using IxroVo.UI.Views;

namespace IxroVo.Cms
{
    /// <summary>
    /// <para>Inline cards are used to position content either below or immediately over a background image. Inline cards also provide the option to apply a background color to the whole card, which will result in an mask laid on top of the image.</para>
    /// </summary>
    public class InlineCard : Card
    {
        /// <summary>
        /// Rebuilt on every non-null parent set, so it is null until the card has a parent;
        /// MeasureOverride dereferences it without a check.
        /// </summary>
        private Grid _container;

        /// <summary>
        /// The asset that will be overlaid the image content.
        /// </summary>
        public string BackgroundMask
        {
            get { return ( string ) GetValue( BackgroundMaskProperty ); }
            set { SetValue( BackgroundMaskProperty, value ); }
        }

        /// <summary>
        /// The background color of the background mask
        /// </summary>
        /// <remarks>This can be useful for creating mask of varying colors. The Rock brand color @color-texture-1a is created using a Black mask against a 10% opacity. By changing the color you can use any brand color for your overlay.</remarks>
        public new Color BackgroundMaskColor
        {
            get { return ( Color ) GetValue( BackgroundMaskColorProperty ); }
            set { SetValue( BackgroundMaskColorProperty, value ); }
        }

        /// <summary>
        /// The opacity of the background mask color.
        /// </summary>
        /// <remarks>This can be useful for creating mask of varying colors. The Rock brand color @color-texture-1a is created using a Black mask against a 10% opacity. This allows you to blend the color with the underlying background photo a touch with the opacity set below 100%.</remarks>
        public double BackgroundMaskOpacity
        {
            get { return ( double ) GetValue( BackgroundMaskOpacityProperty ); }
            set { SetValue( BackgroundMaskOpacityProperty, value ); }
        }

        /// <summary>
        /// Where to align the title
        /// </summary>
        public VerticalAlignment HeaderLocation { get; set; } = VerticalAlignment.Bottom;

        /// <summary>
        /// Where to align any addition content
        /// </summary>
        public VerticalAlignment ContentLocation { get; set; } = VerticalAlignment.Bottom;

        /// <summary>
        /// The ratio of width to height (width:height) to use for the InlineCard. This also sets the aspect ration of the background image
        /// </summary>
        public string CardRatio { get; set; } = "4:3";

        /// <summary>
        /// Defaults to an empty string, so no mask is applied unless a value is set.
        /// </summary>
        public static readonly BindableProperty BackgroundMaskProperty =
            BindableProperty.Create( nameof( BackgroundMask ), typeof( string ), typeof( InlineCard ), string.Empty, BindingMode.TwoWay );

        /// <summary>
        /// Registered under the BackgroundMaskColor name but exposed as MaskColorProperty; the
        /// property getter and setter go through BackgroundMaskColorProperty instead.
        /// </summary>
        public static readonly BindableProperty MaskColorProperty =
            BindableProperty.Create( nameof( BackgroundMaskColor ), typeof( Color ), typeof( InlineCard ), Colors.Black, BindingMode.TwoWay );

        /// <summary>
        /// Defaults to fully opaque, so a mask with no opacity set hides the image behind its
        /// color.
        /// </summary>
        public static readonly BindableProperty BackgroundMaskOpacityProperty =
            BindableProperty.Create( nameof( BackgroundMaskOpacity ), typeof( double ), typeof( InlineCard ), 1.0, BindingMode.TwoWay );

        /// <summary>
        /// Called when the parent is set on this control.
        /// </summary>
        protected override void OnParentSet()
        {
            // Runs the base handling first, including when the card is being detached.
            base.OnParentSet();

            // Detaching from a parent builds nothing, leaving any existing content in place.
            if ( Parent is null )
            {
                return;
            }

            this.AddCssClass( "card-inline" );

            // Three equal rows give top, center and bottom bands; each band takes one third of the
            // card height.
            _container = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) },
                    new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) },
                    new RowDefinition { Height = new GridLength( 1, GridUnitType.Star ) }
                }
            };
            _container.AddCssClass( "card-container" );

            // Replaces any previous content, so re-parenting rebuilds the whole layout from
            // scratch.
            Content = _container;

            // The mask values are copied to the base card only when a mask asset is named;
            // changing them after the parent is set has no effect until the next parent set.
            if ( BackgroundMask.IsNotNullOrWhiteSpace() )
            {
                ImageMask = BackgroundMask;
                ImageMaskColor = BackgroundMaskColor;
                ImageMaskOpacity = BackgroundMaskOpacity;

            }

            // Built after the mask values are copied so the image can pick them up.
            var image = GenerateImage();

            if ( image != null )
            {
                // Added before the text layouts so it sits underneath them in drawing order.
                _container.Add( image, 0, 0 );
                // Spans all three rows so the image fills the whole card behind the text.
                _container.SetRowSpan( image, 3 );
            }

            var layoutBottom = new StackLayout() { Spacing = 0 };
            layoutBottom.AddCssClass( "card-content" );
            // Pins the bottom band's content to the bottom edge of its row.
            layoutBottom.VerticalOptions = LayoutOptions.End;

            var layoutTop = new StackLayout() { Spacing = 0 };
            layoutTop.AddCssClass( "card-content" );

            var layoutCenter = new StackLayout() { Spacing = 0 };
            layoutCenter.AddCssClass( "card-content" );
            layoutCenter.VerticalOptions = LayoutOptions.Center;

            // Tagline, title, tag and descriptions always stay together in this order; any value
            // other than Top or Center falls back to the bottom band.
            switch ( HeaderLocation )
            {
                case VerticalAlignment.Top:
                    AddElementIfNotNull( layoutTop, GenerateTagline() );
                    AddElementIfNotNull( layoutTop, GenerateTitle() );
                    AddElementIfNotNull( layoutTop, GenerateTag() );
                    AddElementIfNotNull( layoutTop, GenerateDescriptions() );
                    break;

                case VerticalAlignment.Center:
                    AddElementIfNotNull( layoutCenter, GenerateTagline() );
                    AddElementIfNotNull( layoutCenter, GenerateTitle() );
                    AddElementIfNotNull( layoutCenter, GenerateTag() );
                    AddElementIfNotNull( layoutCenter, GenerateDescriptions() );
                    break;

                default:
                    AddElementIfNotNull( layoutBottom, GenerateTagline() );
                    AddElementIfNotNull( layoutBottom, GenerateTitle() );
                    AddElementIfNotNull( layoutBottom, GenerateTag() );
                    AddElementIfNotNull( layoutBottom, GenerateDescriptions() );
                    break;
            }

            // Additional content can go in a different band from the header; it is appended after
            // the header items when both share a band.
            switch ( ContentLocation )
            {
                case VerticalAlignment.Top:
                    AddElementIfNotNull( layoutTop, AdditionalContentView );
                    break;

                case VerticalAlignment.Center:
                    AddElementIfNotNull( layoutCenter, AdditionalContentView );
                    break;

                default:
                    AddElementIfNotNull( layoutBottom, AdditionalContentView );
                    break;
            }

            // Empty bands are never added, so they take no space and draw nothing over the image.
            if ( layoutTop.Children.Count > 0 )
            {
                _container.Add( layoutTop, 0, 0 );
            }

            if ( layoutBottom.Children.Count > 0 )
            {
                _container.Add( layoutBottom, 0, 2 );
            }

            if ( layoutCenter.Children.Count > 0 )
            {
                _container.Add( layoutCenter, 0, 1 );
            }
        }

        /// <summary>
        /// Called to calculate the layout and size requests. [*Internal*]
        /// </summary>
        /// <param name="widthConstraint">The width constraint.</param>
        /// <param name="heightConstraint">The heigh constraint.</param>
        /// <returns>The <see cref="Size"/> that best matches the constraints.</returns>
        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            // A ratio such as "4:3" yields 0.75, so a 400-wide card requests a 300 height; an
            // unparseable ratio leaves the height unset.
            var heightRatio = CardRatio.AsAspectRatio();
            if ( heightRatio != null )
            {
                // Sets the container height rather than the card's own, so the image and bands
                // scale with the width.
                _container.HeightRequest = widthConstraint * heightRatio.Value;
            }

            return base.MeasureOverride( widthConstraint, heightConstraint );
        }
    }
}
