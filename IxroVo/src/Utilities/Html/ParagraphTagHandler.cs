/*
 * Turns a P element into views for a block parser. BeforeChildren parses the element's child nodes
 * itself with a new InlineHtmlParser that carries the context's user handlers. Without images, the
 * spans become one SpanLabel. With images, text runs are grouped into labels placed between each
 * image's own block view. Any other kind of context produces nothing.
 */
using System.Linq;

using AngleSharp.Dom;
using AngleSharp.Html.Dom;

using Microsoft.Maui.Controls;

using IxroVo.UI.Views;

namespace IxroVo.Utilities.Html
{
    public class ParagraphTagHandler : HtmlTagHandler
    {
        public override bool ShouldParseChildren => false;

        public virtual string SpanClass => "paragraph body text-interface-strong";

        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "P";
        }

        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            // Only a block context can host views, so an inline context gets nothing from this
            // handler.
            if ( context is BlockParserContext blockParserContext )
            {
                var childStackParser = new InlineHtmlParser();
                childStackParser.RegisterUserHandlers( context.UserHandlers );

                var content = childStackParser.Parse( element.ChildNodes );

                /*
                 * If there are no images in this paragraph just add it as a normal SpanLabel.
                 */
                if ( !content.Spans.Any( a => a is ImageSpan ) )
                {
                    // A paragraph made of a single newline span has that text swapped for a space
                    // before it is shown.
                    if ( content.Spans.Count == 1 && content.Spans[0].Text == "\n" )
                    {
                        content.Spans[0].Text = " ";
                    }

                    var label = new SpanLabel
                    {
                        FormattedText = content
                    }.AddCssClass( SpanClass );

                    blockParserContext.AddView( label );

                    return;
                }

                var formattedString = new FormattedString();

                /*
                 * There are images in this text. For those we need to create a custom BlockView
                 * so we can display them properly.
                 */
                foreach ( var span in content.Spans )
                {
                    if ( span is ImageSpan imageSpan )
                    {
                        // Pending text is flushed before the image. This check stops an image at
                        // the very start, or two images in a row, from adding an empty label.
                        if ( formattedString.Spans.Any() )
                        {
                            var label = new SpanLabel
                            {
                                FormattedText = formattedString
                            }.AddCssClass( SpanClass );

                            blockParserContext.AddView( label );

                            // A fresh FormattedString is needed so text after the image does not
                            // land in the label already added.
                            formattedString = new FormattedString();
                        }

                        blockParserContext.AddView( imageSpan.BlockView );
                    }
                    else
                    {
                        formattedString.Spans.Add( span );
                    }
                }

                // Any text left after the last image has not been flushed yet and would be lost
                // without this step.
                if ( formattedString.Spans.Any() )
                {
                    var label = new SpanLabel
                    {
                        FormattedText = formattedString
                    }.AddCssClass( SpanClass );

                    blockParserContext.AddView( label );

                    formattedString = new FormattedString();
                }
            }
        }
    }
}
