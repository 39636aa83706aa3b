/*
 * Renders a PRE element as one SpanLabel with the "paragraph" class. The label holds the element's
 * inner text in a monospaced font picked for the platform. The base BeforeChildren runs first. A
 * view is added only when the context is a BlockParserContext.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

using IxroVo.UI.Views;


namespace IxroVo.Utilities.Html
{
    public class PreTagHandler : HtmlTagHandler
    {
        public override bool ShouldParseChildren => false;

        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "PRE";
        }

        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // This stays null unless the platform matches a branch below.
            string fontFamilyName = null;

            if ( context is BlockParserContext blockParserContext )
            {
                //
                // Determine the proper monospaced font name for the current platform.
                //
                if ( DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.MacCatalyst || DeviceInfo.Platform == DevicePlatform.WinUI )
                {
                    fontFamilyName = "Courier New";
                }
                else if ( DeviceInfo.Platform == DevicePlatform.Android )
                {
                    fontFamilyName = "Droid Sans Mono";
                }

                // On any other platform no font is chosen and the label keeps the default font,
                // so the text is still shown.

                var preTagSpan = new Span
                {
                    FontFamily = fontFamilyName,
                    Text = element.GetInnerText()
                };

                // The single span sits in its own FormattedString, so the label shows the whole
                // inner text as one run.
                var spans = new FormattedString();

                spans.Spans.Add( preTagSpan );

                var label = new SpanLabel
                {
                    FormattedText = spans
                }.AddCssClass( "paragraph" );

                blockParserContext.AddView( label );
            }
        }
    }
}
