using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;
using IxroVo.Utilities.Html;
using System.Collections.Generic;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Converts HTML text into Maui views based on the markup type. The HTML
    /// parser will use all the registered handlers, plus the default ones
    /// it includes.
    /// </summary>
    public class BlockHtmlParser : HtmlParser
    {
        /// <inheritdoc/>
        public BlockHtmlParser()
        {
        }

        /// <inheritdoc/>
        public BlockHtmlParser( bool registerDefaultHandlers )
            : base( registerDefaultHandlers )
        {
        }

        /// <summary>
        /// Parse the HTML and return a series of views.
        /// </summary>
        /// <param name="html">The HTML to be parsed.</param>
        /// <returns>An enumerable of views that represent the HTML.</returns>
        public IReadOnlyList<View> Parse( string html )
        {
            var parser = GetInternalParser();
            // Parsing against an empty body gives the snippet body context, so bare text and
            // inline tags come back as top-level nodes rather than being wrapped in a new html and
            // body.
            var document = parser.ParseDocument( "<html><body></body></html>" );
            var nodes = parser.ParseFragment( html, document.Body );

            return Parse( nodes );
        }

        /// <summary>
        /// Parse the HTML and return a series of views.
        /// </summary>
        /// <param name="nodes">The nodes to be processed.</param>
        /// <returns>An enumerable of views that represent the HTML.</returns>
        public IReadOnlyList<View> Parse( INodeList nodes )
        {
            // A fresh context per call keeps views and formatting state from one parse out of the
            // next.
            var contxt = new BlockParserContext();

            contxt.SetUserHandlers( GetUserHandlers() );

            VisitNodes( nodes, contxt );

            // GetViews also turns any trailing inline text into a final label, so text after the
            // last block element is not lost.
            return contxt.GetViews();
        }

        /// <inheritdoc/>
        protected override void RegisterDefaultHandlers()
        {
            RegisterHandler( new HeadingTagHandler() );
            RegisterHandler( new ParagraphTagHandler() );
            RegisterHandler( new DivTagHandler() );
            RegisterHandler( new BoldTagHandler() );
            RegisterHandler( new BreakTagHandler() );
            RegisterHandler( new ItalicTagHandler() );
            RegisterHandler( new CodeTagHandler() );
            RegisterHandler( new PreTagHandler() );
            RegisterHandler( new ListTagHandler() );
            RegisterHandler( new ImageTagHandler() );
        }
    }
}
