using System.Threading.Tasks;
using AngleSharp.Html.Dom;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using IxroVo.Commands;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Handles an anchor ("A") tag.
    /// </summary>
    public class HyperlinkTagHandler : HtmlTagHandler
    {
        /// <inheritdoc/>
        public override bool ShouldParseChildren => true;

        /// <inheritdoc/>
        public override bool IsValidForElement( IHtmlElement element )
        {
            return element.TagName == "A";
        }

        /// <inheritdoc/>
        public override void BeforeChildren( IHtmlElement element, ParserContext context )
        {
            base.BeforeChildren( element, context );

            // An anchor without href still has its children parsed but gets no underline or tap
            // action.
            if ( !element.HasAttribute( "href" ) )
            {
                return;
            }

            var href = element.GetAttribute( "href" );

            // The modifier runs per span, so a link split into several spans, for example by bold
            // text inside it, gets an underline and its own tap recognizer on each.
            context.State.SpanModifiers.Add( ( ctx, span ) =>
            {
                span.TextDecorations |= TextDecorations.Underline;

                var tapGesture = new TapGestureRecognizer
                {
                    Command = new AsyncCommand( OpenUrlAsync ),
                    CommandParameter = href
                };

                span.GestureRecognizers.Add( tapGesture );
            } );
        }

        /// <summary>
        /// Opens the specified URL inside a browser window.
        /// </summary>
        /// <param name="parameter">The URL to be opened.</param>
        private async Task OpenUrlAsync( object parameter )
        {
            // Need to have some delay, otherwise this will hang.
            await Task.Delay( 1 );

            await AppState.Current.NavigateToBrowserAsync( parameter as string );
        }
    }
}
