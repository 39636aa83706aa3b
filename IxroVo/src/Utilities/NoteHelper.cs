using System.Net;
using System.Text;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

using IElement = AngleSharp.Dom.IElement;
using IText = AngleSharp.Dom.IText;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Reads the HTML of a note: its text and the people it mentions. A mention is written as
    /// <c>&lt;span class="mention" data-identifier="..."&gt;Name&lt;/span&gt;</c>.
    /// </summary>
    public class NoteHelper
    {
        /// <summary>
        /// Gets the plain text of a note and the mentions in it.
        /// </summary>
        /// <param name="html">The HTML of the note.</param>
        /// <returns>The text, with line breaks for paragraphs, and the mentions by position in it.</returns>
        public (string Text, List<MentionReference> Mentions) ParseNoteHtml( string html )
        {
            var text = new StringBuilder();
            var mentions = new List<MentionReference>();
            var body = new HtmlParser().ParseDocument( $"<body>{html}</body>" ).Body;

            AppendNode( body, text, mentions );

            return (text.ToString().TrimEnd( '\n' ), mentions);
        }

        /// <summary>
        /// Gets the HTML of a note from its plain text and the mentions in it, the reverse of <see cref="ParseNoteHtml"/>.
        /// </summary>
        /// <param name="text">The plain text of the note.</param>
        /// <param name="mentions">The mentions by position in the text.</param>
        /// <returns>The text, HTML encoded, with each mention as a mention span.</returns>
        public string GetMentionHtml( string text, List<MentionReference> mentions )
        {
            var html = new StringBuilder();
            var end = 0;

            foreach ( var mention in mentions.OrderBy( m => m.Location ) )
            {
                html.Append( WebUtility.HtmlEncode( text[end..mention.Location] ) )
                    .Append( $"<span class=\"mention\" data-identifier=\"{WebUtility.HtmlEncode( mention.Identifier )}\">{WebUtility.HtmlEncode( text.Substring( mention.Location, mention.Length ) )}</span>" );
                end = mention.Location + mention.Length;
            }

            return html.Append( WebUtility.HtmlEncode( text[end..] ) ).ToString();
        }

        private static void AppendNode( INode node, StringBuilder text, List<MentionReference> mentions )
        {
            foreach ( var child in node.ChildNodes )
            {
                if ( child is IText textNode )
                {
                    text.Append( textNode.Data );
                }
                else if ( child is IElement element && element.TagName == "BR" )
                {
                    text.Append( '\n' );
                }
                else if ( child is IElement mention && mention.ClassList.Contains( "mention" ) )
                {
                    mentions.Add( new MentionReference { Location = text.Length, Length = mention.TextContent.Length, Identifier = mention.GetAttribute( "data-identifier" ), Name = mention.TextContent } );
                    text.Append( mention.TextContent );
                }
                else
                {
                    AppendNode( child, text, mentions );

                    if ( child is IElement block && ( block.TagName == "P" || block.TagName == "DIV" ) )
                    {
                        text.Append( '\n' );
                    }
                }
            }
        }
    }
}
