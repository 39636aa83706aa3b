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
