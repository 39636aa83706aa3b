using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// The parser context available to tag handlers that are working
    /// on converting HTML strings into XAML objects.
    /// </summary>
    public abstract class ParserContext
    {
        /// <summary>
        /// A list of parser states. We have multiple states to allow for
        /// making pushes to the parser state without worrying about it getting
        /// messed up at the end.
        /// </summary>
        private readonly List<ParserState> _states = new List<ParserState>
        {
            new ParserState()
        };

        /// <summary>
        /// Gets the parser state as it currently exists.
        /// </summary>
        /// <value>The parser state as it currently exists.</value>
        public ParserState State => _states.Last();

        /// <summary>
        /// Gets the user handlers for this parsing context.
        /// </summary>
        /// <value>The user handlers for this parsing context.</value>
        public IReadOnlyList<HtmlTagHandler> UserHandlers { get; private set; }

        /// <summary>
        /// Creates a new state and copies the current state to that new state.
        /// Future state changes will only affect the new state.
        /// </summary>
        public void PushState()
        {
            // The subclass supplies the state object so it can carry its own fields; copying then
            // makes the push start from the current values.
            var newState = NewState();

            newState.CopyFrom( State );

            _states.Add( newState );
        }

        /// <summary>
        /// Discards the currenet state object and resumes using the previous state.
        /// </summary>
        public void PopState()
        {
            // Every pop must match an earlier push. Removing the initial state leaves State with
            // nothing to return.
            _states.RemoveAt( _states.Count - 1 );
        }

        /// <summary>
        /// Called to create a new state object. Implementations much create their
        /// own version of ParserState.
        /// </summary>
        protected abstract ParserState NewState();

        /// <summary>
        /// Appends plain text that should use the currently active parsing context.
        /// </summary>
        /// <param name="text">The text to be appended.</param>
        public abstract void AppendText( string text );

        /// <summary>
        /// Appends a Span that should use the currently active parsing context.
        /// </summary>
        /// <param name="span">The span to be appended.</param>
        public abstract void AppendSpan( Span span );

        /// <summary>
        /// Sets the user handlers for this parsing context.
        /// </summary>
        /// <param name="userHandlers">The handlers to set.</param>
        public void SetUserHandlers( IReadOnlyList<HtmlTagHandler> userHandlers )
        {
            UserHandlers = userHandlers;
        }

        /// <summary>
        /// Creates a span object that complies to the current parsing context.
        /// </summary>
        /// <param name="text">The text to be appended to the span.</param>
        /// <returns>A Span object that contains the plain text.</returns>
        public Span GetSpanForText( string text )
        {
            var span = new Span
            {
                Text = text
            };

            PrepareSpan( span );

            return span;
        }

        /// <summary>
        /// Prepares the given span according to the current parsing state.
        /// </summary>
        /// <param name="span">The span to be prepared.</param>
        public void PrepareSpan( Span span )
        {
            var state = State;

            //
            // Setup the foreground color of the span.
            //
            span.FontAttributes = state.FontAttributes;

            // Only an unset or default colour is replaced, so a colour set before preparation is
            // kept.
            if ( span.TextColor == null || span.TextColor.IsDefault() )
            {
                // If the palette has no such entry the span keeps its default colour.
                if ( AppState.Current.ColorPalette.TryGetValue( "interface-strong", out var newColor ) )
                {
                    span.TextColor = newColor.AsColor();
                }
            }

            // Apply any custom modifications from tag handlers.
            foreach ( var modifier in state.SpanModifiers )
            {
                // Modifiers run last and in list order, so they can override the font and colour
                // set above.
                modifier( this, span );
            }
        }
    }
}
