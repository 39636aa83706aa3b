/*
 * Turns each BR element into a newline span added to the current output, so the break appears
 * inside the formatted text.
 */
using AngleSharp.Html.Dom;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Handles a line break tag ("BR").
    /// </summary>
    public class BreakTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "BR";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            // AppendSpan is used instead of AppendText, so the newline skips the
            // leading-whitespace trimming that AppendText applies.
            context.AppendSpan( context.GetSpanForText( "\n" ) );
        }
    }
}
