/*
 * Converts Markdown text to HTML, then hands that HTML to the inherited Html display logic.
 */
using Markdig;

namespace IxroVo.Cms
{
    public class Markdown : Html
    {
        /// <inheritdoc/>
        protected override void UpdateContent( string text )
        {
            var markdown = Markdig.Markdown.ToHtml( text );

            base.UpdateContent( markdown );
        }
    }
}
