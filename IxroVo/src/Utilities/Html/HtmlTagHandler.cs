using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// The base class that all tag handlers extend from. A tag handler depends
    /// on a particular HTML tag and determine how to display those results.
    /// </summary>
    public abstract class HtmlTagHandler
    {
        /// <summary>
        /// Gets a value indicating whether the children should be parsed. This
        /// is helpful when building SafeHtmlHandlers that extract the inner text
        /// for custom processing.
        /// </summary>
        /// <value>
        /// <c>true</c> if [should parse children]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool ShouldParseChildren => true;

        /// <summary>
        /// Determines whether this instance is valid for the given <see cref="IHtmlElement"/>.
        /// </summary>
        /// <param name="element">The element that needs to be checked.</param>
        /// <returns><c>true</c> if this instance can handle the given element; otherwise, <c>false</c>.</returns>
        public virtual bool IsValidForElement( IHtmlElement element )
        {
            // Matches every element by default, so derived handlers are expected to narrow this
            // down to their own tags.
            return true;
        }

        /// <summary>
        /// Processes the given element before its children are parsed.
        /// </summary>
        /// <param name="element">The element being considered currently.</param>
        /// <param name="context">The context with information about this parsing.</param>
        public virtual void BeforeChildren(IHtmlElement element, ParserContext context)
        {
        }

        /// <summary>
        /// Processes the given element after its children are parsed.
        /// </summary>
        /// <remarks>
        /// If <see cref="ShouldParseChildren"/> is set to false then this will
        /// be called immediately after <see cref="BeforeChildren(IHtmlElement, ParserContext)"/>.
        /// </remarks>
        /// <param name="element">The element being considered currently.</param>
        /// <param name="context">The context with information about this parsing.</param>
        public virtual void AfterChildren(IHtmlElement element, ParserContext context)
        {
        }
    }
}
