using AngleSharp.Dom;
using AngleSharp.Html.Dom;

using IxroVo.Utilities.Html;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// This <see cref="HtmlTagHandler"/> places the text of all child
    /// elements in a &lt;div&gt; tag into a collection of views
    /// that display the text.
    /// </summary>
    public class DivTagHandler : ParagraphTagHandler
    {
        /// <summary>
        /// Marks the produced text with the "text" style class instead of whatever class the
        /// paragraph handler uses by default.
        /// </summary>
        public override string SpanClass => "text";

        public override bool IsValidForElement(IHtmlElement element)
        {
            // AngleSharp reports HTML tag names in upper case, so the comparison is against "DIV"
            // and not "div".
            return element.TagName == "DIV";
        }
    }
}
