// Stand-in for the AlohaKit.Animations library (not served here): the animation base class, its
// easing names and the helpers the app calls. Animations run through MAUI's animation API
// (Microsoft.Maui.Controls.Animation on the app's animation manager).

using AlohaKit.Animations.Helpers;

namespace AlohaKit.Animations
{
    /// <summary>
    /// The easing curves an animation can use.
    /// </summary>
    public enum EasingType
    {
        /// <summary>Constant speed.</summary>
        Linear,

        /// <summary>Starts slowly.</summary>
        SinIn,

        /// <summary>Ends slowly.</summary>
        SinOut,

        /// <summary>Starts and ends slowly.</summary>
        SinInOut,

        /// <summary>Starts slowly, cubic.</summary>
        CubicIn,

        /// <summary>Ends slowly, cubic.</summary>
        CubicOut,

        /// <summary>Starts and ends slowly, cubic.</summary>
        CubicInOut,

        /// <summary>Bounces at the start.</summary>
        BounceIn,

        /// <summary>Bounces at the end.</summary>
        BounceOut,

        /// <summary>Springs at the start.</summary>
        SpringIn,

        /// <summary>Springs at the end.</summary>
        SpringOut
    }

    /// <summary>
    /// An animation of a <see cref="Target"/> view. Subclasses say what moves in
    /// <see cref="BeginAnimation"/>.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        /// <summary>Bindable property for <see cref="Target"/>.</summary>
        public static readonly BindableProperty TargetProperty = BindableProperty.Create( nameof( Target ), typeof( VisualElement ), typeof( AnimationBase ) );

        private static Microsoft.Maui.Animations.IAnimationManager _fallbackManager;

        private bool _ended;

        /// <summary>Gets or sets the animated view.</summary>
        public VisualElement Target
        {
            get => ( VisualElement ) GetValue( TargetProperty );
            set => SetValue( TargetProperty, value );
        }

        /// <summary>Gets or sets the length in milliseconds, as text (for example "3000").</summary>
        public string Duration { get; set; } = "1000";

        /// <summary>Gets or sets the easing curve.</summary>
        public EasingType Easing { get; set; } = EasingType.Linear;

        /// <summary>Gets or sets whether the animation starts over each time it ends, until <see cref="End"/>.</summary>
        public bool RepeatForever { get; set; }

        /// <summary>
        /// Runs the animation (again and again while <see cref="RepeatForever"/> is set and the view is shown).
        /// </summary>
        /// <returns>A task that completes when the animation ends.</returns>
        public async Task Begin()
        {
            _ended = false;

            do
            {
                await BeginAnimation();
            }
            while ( RepeatForever && !_ended && Target?.Parent != null );
        }

        /// <summary>
        /// Stops the animation where it is.
        /// </summary>
        public void End()
        {
            _ended = true;
            Target?.AbortAnimation( GetType().Name );
        }

        /// <summary>
        /// Runs one pass of the animation on <see cref="Target"/>.
        /// </summary>
        /// <returns>A task that completes when the pass ends.</returns>
        protected abstract Task BeginAnimation();

        /// <summary>
        /// Runs a MAUI animation on <see cref="Target"/> for <see cref="Duration"/> with
        /// <see cref="Easing"/>, on the animation manager of the app's MAUI context (or a ticker of
        /// its own when the target has none).
        /// </summary>
        /// <param name="animation">The animation.</param>
        /// <returns>A task that completes when the animation ends; its result is <c>true</c> when it was stopped.</returns>
        protected Task<bool> Run( Animation animation )
        {
            var target = Target;

            if ( target == null )
            {
                return Task.FromResult( true );
            }

            var context = target.Handler?.MauiContext ?? Application.Current?.Handler?.MauiContext;
            var manager = context?.Services.GetService( typeof( Microsoft.Maui.Animations.IAnimationManager ) ) as Microsoft.Maui.Animations.IAnimationManager
                ?? ( _fallbackManager ??= new Microsoft.Maui.Animations.AnimationManager( new Microsoft.Maui.Animations.Ticker() ) );
            var done = new TaskCompletionSource<bool>();

            target.Animate( GetType().Name, x => x, animation.GetCallback(), 16, Convert.ToUInt32( Duration ), EasingHelper.GetEasing( Easing ),
                ( v, stopped ) => done.TrySetResult( stopped ), null, manager );

            return done.Task;
        }
    }

    /// <summary>
    /// Runs an animation on a view.
    /// </summary>
    public static class ViewAnimationExtensions
    {
        /// <summary>
        /// Runs an animation with the view as its target.
        /// </summary>
        /// <param name="view">The animated view.</param>
        /// <param name="animation">The animation.</param>
        /// <returns>A task that completes when the animation ends.</returns>
        public static Task Animate( this VisualElement view, AnimationBase animation )
        {
            animation.Target = view;

            return animation.Begin();
        }
    }
}

namespace AlohaKit.Animations.Helpers
{
    /// <summary>
    /// Maps <see cref="EasingType"/> to MAUI easings.
    /// </summary>
    public static class EasingHelper
    {
        /// <summary>
        /// Gets the MAUI easing of an easing type.
        /// </summary>
        /// <param name="type">The easing type.</param>
        /// <returns>The MAUI easing.</returns>
        public static Easing GetEasing( EasingType type )
        {
            return type switch
            {
                EasingType.SinIn => Easing.SinIn,
                EasingType.SinOut => Easing.SinOut,
                EasingType.SinInOut => Easing.SinInOut,
                EasingType.CubicIn => Easing.CubicIn,
                EasingType.CubicOut => Easing.CubicOut,
                EasingType.CubicInOut => Easing.CubicInOut,
                EasingType.BounceIn => Easing.BounceIn,
                EasingType.BounceOut => Easing.BounceOut,
                EasingType.SpringIn => Easing.SpringIn,
                EasingType.SpringOut => Easing.SpringOut,
                _ => Easing.Linear
            };
        }
    }

    /// <summary>
    /// Values between a start and an end at a point of an animation's progress.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>Gets the whole number between two at a progress from 0 to 1.</summary>
        public static int GetIntValue( int from, int to, double progress )
        {
            return ( int ) GetDoubleValue( from, to, progress );
        }

        /// <summary>Gets the number between two at a progress from 0 to 1.</summary>
        public static double GetDoubleValue( double from, double to, double progress )
        {
            return from + ( to - from ) * progress;
        }

        /// <summary>Gets the color between two at a progress from 0 to 1.</summary>
        public static Color GetColorValue( Color from, Color to, double progress )
        {
            return new Color(
                ( float ) GetDoubleValue( from.Red, to.Red, progress ),
                ( float ) GetDoubleValue( from.Green, to.Green, progress ),
                ( float ) GetDoubleValue( from.Blue, to.Blue, progress ),
                ( float ) GetDoubleValue( from.Alpha, to.Alpha, progress ) );
        }

        /// <summary>Gets the corner radius between two at a progress from 0 to 1.</summary>
        public static CornerRadius GetCornerRadiusValue( CornerRadius from, CornerRadius to, double progress )
        {
            return new CornerRadius(
                GetDoubleValue( from.TopLeft, to.TopLeft, progress ),
                GetDoubleValue( from.TopRight, to.TopRight, progress ),
                GetDoubleValue( from.BottomLeft, to.BottomLeft, progress ),
                GetDoubleValue( from.BottomRight, to.BottomRight, progress ) );
        }

        /// <summary>Gets the thickness between two at a progress from 0 to 1.</summary>
        public static Thickness GetThicknessValue( Thickness from, Thickness to, double progress )
        {
            return new Thickness(
                GetDoubleValue( from.Left, to.Left, progress ),
                GetDoubleValue( from.Top, to.Top, progress ),
                GetDoubleValue( from.Right, to.Right, progress ),
                GetDoubleValue( from.Bottom, to.Bottom, progress ) );
        }
    }

    /// <summary>
    /// Walks the visual tree.
    /// </summary>
    public static class VisualTreeHelper
    {
        /// <summary>
        /// Gets every descendant of an element that is of a type, depth first.
        /// </summary>
        /// <typeparam name="T">The type looked for.</typeparam>
        /// <param name="element">The element whose descendants are searched.</param>
        /// <returns>The matching descendants.</returns>
        public static IEnumerable<T> GetChildren<T>( this Element element ) where T : Element
        {
            foreach ( var child in ( ( IVisualTreeElement ) element ).GetVisualChildren().OfType<Element>() )
            {
                if ( child is T match )
                {
                    yield return match;
                }

                foreach ( var descendant in child.GetChildren<T>() )
                {
                    yield return descendant;
                }
            }
        }
    }
}
