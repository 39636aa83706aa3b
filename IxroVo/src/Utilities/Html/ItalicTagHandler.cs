using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    public class ItalicTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "I" || element.TagName == "EM";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // The bitwise OR keeps any bold flag already set by an enclosing tag.
            context.State.FontAttributes |= FontAttributes.Italic;
        }
    }
}
