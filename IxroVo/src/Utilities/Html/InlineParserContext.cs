using AngleSharp.Dom;
using AngleSharp.Text;

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Collects all the output formatted string as they are generated during the
    /// parsing of an HTML fragment.
    /// </summary>
    public class InlineParserContext : ParserContext
    {
        #region Properties

        /// <summary>
        /// Gets the formatted text that was used during the generation.
        /// </summary>
        public FormattedString FormattedText { get; } = new FormattedString();

        #endregion Properties

        #region Methods

        /// <inheritdoc/>
        protected override ParserState NewState()
        {
            return new ParserState();
        }

        /// <inheritdoc/>
        public override void AppendText( string text )
        {
            if ( ShouldTrimStartNext( FormattedText ) )
            {
                text = text.TrimStart();
            }

            // Trimming can empty the text, and empty text adds no span.
            if ( !string.IsNullOrEmpty( text ) )
            {
                FormattedText.Spans.Add( GetSpanForText( text ) );
            }
        }

        /// <inheritdoc/>
        public override void AppendSpan( Span span )
        {
            FormattedText.Spans.Add( span );
        }

        /// <summary>
        /// Determines if the next text appended should have leading whitespace
        /// removed from it. We are attempting to figure out if we need a space
        /// before any additional text is added. This is important for proper
        /// presentation of the formatted text.
        /// </summary>
        /// <param name="formattedText">The formatted text to examine.</param>
        /// <returns><c>true</c> if we should remove leading whitepsace; otherwise <c>false</c>.</returns>
        public static bool ShouldTrimStartNext( FormattedString formattedText )
        {
            // Trimming happens at the very start and after an empty span, such as an image with no
            // alt. Otherwise the last span's end decides, so "Hello " then " world" yields one
            // space.
            var i = formattedText.Spans.Count;

            if ( i == 0 )
            {
                return true;
            }

            var lastText = formattedText.Spans[i - 1].Text;

            //
            // If the last span is an empty string then we should trim the next start.
            //
            if ( lastText == null || lastText == string.Empty )
            {
                return true;
            }

            //
            // Check if the last span is composed of all whitespace. If it is (and
            // it will not be the last character, since we would end up with a zero
            // length string above) we should not trim.
            //
            if ( lastText.Length > 1 && lastText.IsNullOrWhiteSpace() )
            {
                // This is reached only for whitespace-only text of two or more characters. A
                // single space falls through and does trim.
                return false;
            }

            //
            // If the end of the string is not a whitespace, trim should not be done.
            //
            var lastChar = lastText[lastText.Length - 1];
            // Only space and tab count, so after a BR's newline span the next text keeps its
            // leading whitespace.
            return lastChar == Symbols.Space || lastChar == Symbols.Tab;
        }

        #endregion Methods
    }
}
