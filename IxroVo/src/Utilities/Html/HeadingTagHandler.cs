/*
 * Renders H1 through H6 as one label whose text is the element's trimmed inner text, styled with a
 * CSS class built from the heading level.
 */
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    public class HeadingTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool ShouldParseChildren => false;

        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return new string[] { "H1", "H2", "H3", "H4", "H5", "H6" }.Contains( element.TagName );
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // In an inline context the heading adds no view, so nothing is output for it.
            if ( context is BlockParserContext blockContext )
            {
                // The inner text flattens any inline markup to plain text; for "H3", Substring(1,
                // 1) is "3", giving the class "h3".
                var label = new Label
                {
                    Text = element.GetInnerText().Trim()
                }.AddCssClass( "h" + element.TagName.Substring( 1, 1 ) );

                blockContext.AddView( label );
            }
        }
    }
}
