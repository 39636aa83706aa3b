// Stands in for SkiaSharp.Extended.UI's SKLottieView (SkiaSharp.Extended.UI.Maui is not served
// here, nor is a Lottie player): a plain view that keeps the animation's settings; nothing plays,
// so AnimationCompleted is never raised.

using Microsoft.Maui.Controls;

namespace SkiaSharp.Extended.UI.Controls
{
    /// <summary>
    /// A view that would play a Lottie animation.
    /// </summary>
    public class SKLottieView : View
    {
        /// <summary>
        /// The backing store for <see cref="Source"/>.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create( nameof( Source ), typeof( string ), typeof( SKLottieView ) );

        /// <summary>
        /// The backing store for <see cref="IsAnimationEnabled"/>.
        /// </summary>
        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create( nameof( IsAnimationEnabled ), typeof( bool ), typeof( SKLottieView ), true );

        /// <summary>
        /// The backing store for <see cref="RepeatCount"/>.
        /// </summary>
        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create( nameof( RepeatCount ), typeof( int ), typeof( SKLottieView ), 0 );

        /// <summary>
        /// The backing store for <see cref="Progress"/>.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create( nameof( Progress ), typeof( TimeSpan ), typeof( SKLottieView ), TimeSpan.Zero );

        /// <summary>
        /// Occurs when the animation has played to its end.
        /// </summary>
        public event EventHandler AnimationCompleted;

        /// <summary>
        /// Where the animation's JSON comes from (a file name or URL).
        /// </summary>
        public string Source
        {
            get => ( string ) GetValue( SourceProperty );
            set => SetValue( SourceProperty, value );
        }

        /// <summary>
        /// Whether the animation runs.
        /// </summary>
        public bool IsAnimationEnabled
        {
            get => ( bool ) GetValue( IsAnimationEnabledProperty );
            set => SetValue( IsAnimationEnabledProperty, value );
        }

        /// <summary>
        /// How many times the animation repeats after the first run; -1 repeats for ever.
        /// </summary>
        public int RepeatCount
        {
            get => ( int ) GetValue( RepeatCountProperty );
            set => SetValue( RepeatCountProperty, value );
        }

        /// <summary>
        /// The current position in the animation.
        /// </summary>
        public TimeSpan Progress
        {
            get => ( TimeSpan ) GetValue( ProgressProperty );
            set => SetValue( ProgressProperty, value );
        }
    }
}
