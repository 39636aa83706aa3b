/*
 * Gives text inside B and STRONG elements a bold weight by adding the bold flag to the current
 * parser state's font attributes.
 */
using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    public class BoldTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "B" || element.TagName == "STRONG";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // The bitwise OR keeps any italic flag already set by an enclosing tag.
            context.State.FontAttributes |= FontAttributes.Bold;
        }
    }
}
