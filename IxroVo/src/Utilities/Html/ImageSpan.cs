using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// This is used as a placeholder when an image is added to an inline element
    /// such as a paragraph. Until we have a proper way of embedding views in line,
    /// we do this. The parser will use this when processing inline elements and
    /// at the end, assuming no other objects were found, it will turn those spans
    /// into regular views. Ideally, we can remove this when we can render actual
    /// views inside of labels.
    /// </summary>
    public class ImageSpan : Span
    {
        /// <summary>
        /// Gets the block view that should be displayed.
        /// </summary>
        /// <value>The block view that should be displayed.</value>
        public View BlockView { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageSpan"/> class.
        /// </summary>
        /// <param name="blockView">The block view that should be displayed instead of an inline span.</param>
        /// <param name="alt">The alt value that should be displayed if the block view cannot be displayed.</param>
        public ImageSpan( View blockView, string alt )
        {
            // BlockView may be the image itself or a size-constraining wrapper around it.
            BlockView = blockView;
            // With no alt the text is empty, and ShouldTrimStartNext then trims leading whitespace
            // off the text that follows.
            Text = alt;
        }
    }
}
