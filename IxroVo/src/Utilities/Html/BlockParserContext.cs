using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using IxroVo.UI.Views;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Collects all the output views as they are generated during the parsing
    /// of an HTML fragment.
    /// </summary>
    public class BlockParserContext : ParserContext
    {
        #region Fields

        /// <summary>
        /// The output views.
        /// </summary>
        private readonly List<View> _views = new List<View>();

        /// <summary>
        /// The formatted text used for inline styles.
        /// </summary>
        private FormattedString _formattedText = new FormattedString();

        #endregion Fields

        #region Methods

        /// <inheritdoc/>
        protected override ParserState NewState()
        {
            return new ParserState();
        }

        /// <inheritdoc/>
        public override void AppendText( string text )
        {
            // Leading whitespace is dropped at the start of a run and after a trailing space, so
            // source indentation and newlines between tags don't render as extra spaces.
            if ( InlineParserContext.ShouldTrimStartNext( _formattedText ) )
            {
                text = text.TrimStart();
            }

            if ( !string.IsNullOrEmpty( text ) )
            {
                _formattedText.Spans.Add( GetSpanForText( text ) );
            }
        }

        /// <inheritdoc/>
        public override void AppendSpan( Span span )
        {
            _formattedText.Spans.Add( span );
        }

        /// <summary>
        /// Adds a new block-level view to be rendered.
        /// </summary>
        /// <param name="view">The view to be added.</param>
        public void AddView( View view )
        {
            // Pending inline text is flushed first so it lands before the block view and keeps
            // document order. Text followed by an image gives a label, then the image.
            FinalizeDanglingText();
            _views.Add( view );
        }

        /// <summary>
        /// If any text spans have not been committed, then create a
        /// label for that text.
        /// </summary>
        private void FinalizeDanglingText()
        {
            if ( _formattedText.Spans.Count > 0 )
            {
                var label = new SpanLabel
                {
                    FormattedText = _formattedText
                }.AddCssClass( "paragraph text-interface-strong body" );

                // The old string now belongs to the label, so a new one is started rather than
                // clearing its spans.
                _formattedText = new FormattedString();

                _views.Add( label );
            }
        }

        /// <summary>
        /// Gets a collection to the output views.
        /// </summary>
        /// <returns>A collection of <see cref="View"/> objects that represent the views.</returns>
        public IReadOnlyList<View> GetViews()
        {
            FinalizeDanglingText();

            return _views;
        }

        #endregion Methods
    }
}
