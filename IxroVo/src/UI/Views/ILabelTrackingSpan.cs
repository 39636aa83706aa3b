namespace IxroVo.UI.Views
{
    /// <summary>
    /// A span that applies the formatting of the label it is in by itself.
    /// </summary>
    public interface ILabelTrackingSpan
    {
        /// <summary>
        /// Applies the formatting of the label to the span.
        /// </summary>
        /// <param name="label">The label the span is in.</param>
        /// <param name="oldValues">The values the span had before the label's formatting was applied.</param>
        void ApplyPropertiesFromLabel( Label label, SpanValues oldValues );

        /// <summary>
        /// The formatting values of a span, saved before a label's formatting replaces them.
        /// </summary>
        public class SpanValues
        {
            /// <summary>
            /// Gets the background color.
            /// </summary>
            public Color BackgroundColor { get; }

            /// <summary>
            /// Gets the text color.
            /// </summary>
            public Color TextColor { get; }

            /// <summary>
            /// Gets the font family.
            /// </summary>
            public string FontFamily { get; }

            /// <summary>
            /// Gets the font size.
            /// </summary>
            public double FontSize { get; }

            /// <summary>
            /// Gets the line height.
            /// </summary>
            public double LineHeight { get; }

            /// <summary>
            /// Gets the spacing between characters.
            /// </summary>
            public double CharacterSpacing { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="SpanValues"/> class from a span.
            /// </summary>
            /// <param name="span">The span.</param>
            public SpanValues( Span span )
            {
                BackgroundColor = span.BackgroundColor;
                TextColor = span.TextColor;
                FontFamily = span.FontFamily;
                FontSize = span.FontSize;
                LineHeight = span.LineHeight;
                CharacterSpacing = span.CharacterSpacing;
            }
        }
    }
}
