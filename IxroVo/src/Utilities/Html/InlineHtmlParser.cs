using System.Collections.Generic;

using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Converts HTML text into Maui FormattedText spans. This should only be
    /// used for inline HTML elements. Block elements (P, H1, etc) need to be
    /// rendered via another HTML parser. The HTML decoder will use all the
    /// registered handlers, plus the default ones it includes.
    /// </summary>
    public class InlineHtmlParser : HtmlParser
    {
        #region Constructors

        /// <inheritdoc/>
        public InlineHtmlParser()
        {
        }

        /// <inheritdoc/>
        public InlineHtmlParser( bool registerDefaultHandlers ) :
            base( registerDefaultHandlers )
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Parse the HTML and return a formatted string to be used as a label.
        /// </summary>
        /// <param name="html">The HTML to be parsed.</param>
        /// <returns>A formatted string that represents the HTML.</returns>
        public FormattedString Parse( string html )
        {
            var parser = GetInternalParser();
            // An empty body gives the snippet body context, so its text and tags come back as
            // top-level nodes without extra html or body wrappers.
            var document = parser.ParseDocument( "<html><body></body></html>" );
            var nodes = parser.ParseFragment( html, document.Body );

            return Parse( nodes );
        }

        /// <summary>
        /// Parse the nodes and return a formatted string used as a label.
        /// </summary>
        /// <param name="nodes">The nodes to be processed.</param>
        /// <returns>A formatted string that represents the nodes.</returns>
        public FormattedString Parse( IEnumerable<INode> nodes )
        {
            // A new context per call means one parse's formatting and spans never carry into the
            // next. The returned string is the context's own.
            var contxt = new InlineParserContext();

            contxt.SetUserHandlers( GetUserHandlers() );

            VisitNodes( nodes, contxt );

            return contxt.FormattedText;
        }

        /// <inheritdoc/>
        protected override void RegisterDefaultHandlers()
        {
            // Only inline tags are registered by default. Links are handled here, and images
            // arrive as ImageSpan placeholders rather than views.
            RegisterHandler( new BoldTagHandler() );
            RegisterHandler( new BreakTagHandler() );
            RegisterHandler( new ItalicTagHandler() );
            RegisterHandler( new HyperlinkTagHandler() );
            RegisterHandler( new CodeTagHandler() );
            RegisterHandler( new ImageTagHandler() );
        }

        #endregion Methods
    }
}
