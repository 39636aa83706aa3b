// Stands in for SkiaSharp.Extended.UI's SKConfettiView (SkiaSharp.Extended.UI.Maui is not served
// here): a plain view that keeps whether the confetti runs; nothing is drawn.

using Microsoft.Maui.Controls;

namespace SkiaSharp.Extended.UI.Controls
{
    /// <summary>
    /// A view that would show falling confetti.
    /// </summary>
    public class SKConfettiView : View
    {
        /// <summary>
        /// The backing store for <see cref="IsAnimationEnabled"/>.
        /// </summary>
        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create( nameof( IsAnimationEnabled ), typeof( bool ), typeof( SKConfettiView ), true );

        /// <summary>
        /// Whether the confetti runs.
        /// </summary>
        public bool IsAnimationEnabled
        {
            get => ( bool ) GetValue( IsAnimationEnabledProperty );
            set => SetValue( IsAnimationEnabledProperty, value );
        }
    }
}
