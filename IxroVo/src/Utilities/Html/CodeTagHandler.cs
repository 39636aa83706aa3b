/*
 * Gives text inside CODE elements a monospaced font by adding a span modifier to the current
 * parser state; the modifier chooses the font family by platform.
 */
using AngleSharp.Html.Dom;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Handles text inside of a code ("CODE") tag.
    /// </summary>
    public class CodeTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "CODE";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // The modifier is a callback taking the context and a span, so the font is set on each
            // span rather than stored in the state.
            context.State.SpanModifiers.Add( ( ctx, span ) =>
            {
                // On platforms other than iOS and Android the span's font family is left
                // unchanged.
                if ( DeviceInfo.Platform == DevicePlatform.iOS )
                {
                    span.FontFamily = "Courier New";
                }
                else if ( DeviceInfo.Platform == DevicePlatform.Android )
                {
                    span.FontFamily = "monospace";
                }
            } );
        }
    }
}
