using System;
using System.Collections.Generic;

using Microsoft.Maui.Controls;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Represents the snapshot state of the parser at a certain level.
    /// </summary>
    public class ParserState
    {
        /// <summary>
        /// Gets or sets the font attributes currently in effect.
        /// </summary>
        /// <value>The font attributes currently in effect.</value>
        public FontAttributes FontAttributes { get; set; }

        /// <summary>
        /// Gets the span modifiers.
        /// </summary>
        /// <value>The span modifiers.</value>
        public IList<Action<ParserContext, Span>> SpanModifiers { get; private set; } = new List<Action<ParserContext, Span>>();

        /// <summary>
        /// Copies the contents of <paramref name="state"/> into the current
        /// parser state. This results in a duplicate of the state but with
        /// independent objects so that it can be changed without affecting
        /// the original object.
        /// </summary>
        /// <param name="state">The parser state to copy from.</param>
        public virtual void CopyFrom( ParserState state )
        {
            // A value type, so the copy is independent.
            FontAttributes = state.FontAttributes;
            // A new list lets a pushed state add modifiers without touching its parent. The
            // delegates themselves are shared.
            SpanModifiers = new List<Action<ParserContext, Span>>( state.SpanModifiers );
        }
    }
}
