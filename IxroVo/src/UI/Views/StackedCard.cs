using Rock;
using IxroVo.UI.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
namespace IxroVo.UI.Views
{
    /// <summary>
    /// Vertically-stacked card outline component.
    /// </summary>
    /// <seealso cref="Card"/>
    public class StackedCard : Card
    {
        /// <summary>
        /// Gets or sets the image location.
        /// </summary>
        /// <value>
        /// The image location.
        /// </value>
        public VerticalAlignment ImageLocation { get; set; }
        /// <summary>
        /// Gets or sets the aspect image ratio (Ex. 2.1:4) to the set Image Height. Default value is 2.1:4.
        /// </summary>
        /// <value>
        /// The image ratio.
        /// </value>
        public string ImageRatio { get; set; } = "2.1:4";
        /// <summary>
        /// The internal content
        /// </summary>
        protected StackLayout _internalContent;
        /// <summary>
        /// The image view
        /// </summary>
        protected View _imageView;
        /// <summary>
        /// Initializes the content of the card layout for vertical alignment.
        /// </summary>
        protected void BuildStackedCard()
        {
            // Builds the card as an outer stack holding an optional image and a content stack; the
            // image goes first for Top, last for Bottom, and is left out for any other
            // ImageLocation.
            StackLayout outerStackLayout = new()
            {
                Spacing = 0
            };
            outerStackLayout.AddCssClass( "card-container");
            Content = outerStackLayout;
            // The image is generated before either branch so that OnMeasure can size it whichever
            // side it ends up on.
            _imageView = GenerateImage();
            if ( ImageLocation == VerticalAlignment.Top )
            {
                AddElementIfNotNull( outerStackLayout, _imageView );
            }
            _internalContent = new StackLayout
            {
                Spacing = 0
            };
            _internalContent.AddCssClass( "card-content");
            // The content stack is attached before BuildContent fills it, which keeps it between
            // the top and bottom image positions.
            outerStackLayout.Children.Add( _internalContent );
            BuildContent();
            if ( ImageLocation == VerticalAlignment.Bottom )
            {
                // iOS needs the Image be wrapped in a StackLayout to override sizing
                // if there is no placement In Bottom Case
                if ( _imageView is Microsoft.Maui.Controls.Compatibility.RelativeLayout )
                {
                    StackLayout imageStackLayout = new()
                    {
                        Spacing = 0
                    };
                    imageStackLayout.Children.Add( _imageView );
                    AddElementIfNotNull( outerStackLayout, imageStackLayout );
                }
                else
                {
                    AddElementIfNotNull( outerStackLayout, _imageView );
                }
            }
        }
        /// <summary>
        /// Initializes the content of the card body.
        /// </summary>
        protected void BuildContent()
        {
            // Order here is the display order of the card body; any generator that returns null is
            // skipped.
            AddElementIfNotNull( _internalContent, GenerateTagline() );
            AddElementIfNotNull( _internalContent, GenerateTitle() );
            AddElementIfNotNull( _internalContent, GenerateTag() );
            AddElementIfNotNull( _internalContent, GenerateDescriptions() );
            AddElementIfNotNull( _internalContent, AdditionalContentView );
        }
        /// <inheritdoc/>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Before each measure pass the image height is set from the available width, so the
            // image follows width changes.
            if ( _imageView.IsNotNull() )
            {
                var ratio = ImageRatio.AsAspectRatio();
                if ( ratio.HasValue )
                {
                    // Example: with a ratio that parses to 0.525 and a width of 400, the image
                    // asks for a height of 210. If the ratio does not parse, the height is left
                    // alone.
                    _imageView.HeightRequest = widthConstraint * ratio.Value;
                }
            }
            return base.OnMeasure( widthConstraint, heightConstraint );
        }
    }
}
