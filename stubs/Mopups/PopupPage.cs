// Stand-in for the Mopups library (not served here): the popup page, its padding sides, its
// navigation event arguments, the animation it plays when shown and hidden, and the easing
// converter for XAML.

using Mopups.Animations.Base;
using Mopups.Enums;
using Mopups.Services;

namespace Mopups.Enums
{
    /// <summary>
    /// The sides of a popup that keep the system padding (status bar, navigation bar).
    /// </summary>
    [Flags]
    public enum PaddingSide
    {
        /// <summary>The left side.</summary>
        Left = 1,

        /// <summary>The top side.</summary>
        Top = 2,

        /// <summary>The right side.</summary>
        Right = 4,

        /// <summary>The bottom side.</summary>
        Bottom = 8,

        /// <summary>Every side.</summary>
        All = Left | Top | Right | Bottom
    }

    /// <summary>
    /// The edge a popup moves in from or out to.
    /// </summary>
    public enum MoveAnimationOptions
    {
        /// <summary>No movement: the popup stays centred.</summary>
        Center,

        /// <summary>The left edge.</summary>
        Left,

        /// <summary>The right edge.</summary>
        Right,

        /// <summary>The top edge.</summary>
        Top,

        /// <summary>The bottom edge.</summary>
        Bottom
    }
}

namespace Mopups.Events
{
    /// <summary>
    /// Describes a popup being pushed or popped.
    /// </summary>
    public class PopupNavigationEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a popup.
        /// </summary>
        /// <param name="page">The popup being pushed or popped.</param>
        /// <param name="isAnimated">Whether the change is animated.</param>
        public PopupNavigationEventArgs( Mopups.Pages.PopupPage page, bool isAnimated )
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        /// <summary>
        /// Gets the popup being pushed or popped.
        /// </summary>
        public Mopups.Pages.PopupPage Page { get; }

        /// <summary>
        /// Gets whether the change is animated.
        /// </summary>
        public bool IsAnimated { get; }
    }
}

namespace Mopups.Pages
{
    /// <summary>
    /// A page shown on top of the current page through <see cref="MopupService"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Creates a popup with a scale animation, closed by a tap on its background.
        /// </summary>
        public PopupPage()
        {
            BackgroundColor = Color.FromRgba( 0, 0, 0, 0.5 );
            Animation = new Mopups.Animations.ScaleAnimation();
        }

        /// <summary>
        /// Gets or sets the animation played when the popup is shown and hidden.
        /// </summary>
        public BaseAnimation Animation { get; set; }

        /// <summary>
        /// Gets or sets the sides that keep the system padding. This machine has no system bars,
        /// so the value is only kept.
        /// </summary>
        public PaddingSide SystemPaddingSides { get; set; } = PaddingSide.All;

        /// <summary>
        /// Gets or sets whether a tap on the background closes the popup.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        /// <summary>
        /// Gets or sets whether a tap on the background passes through to the page underneath.
        /// </summary>
        public bool BackgroundInputTransparent { get; set; }

        /// <summary>
        /// Handles a tap on the popup's background (outside its content), as the screen reports
        /// it: closes the popup when <see cref="CloseWhenBackgroundIsClicked"/> is set.
        /// </summary>
        /// <returns><c>true</c> when the popup was closed.</returns>
        public async Task<bool> SendBackgroundClick()
        {
            if ( !CloseWhenBackgroundIsClicked )
            {
                return false;
            }

            await MopupService.Instance.RemovePageAsync( this );

            return true;
        }
    }
}

namespace Mopups.Animations.Base
{
    /// <summary>
    /// Converts an easing name from XAML (for example "SinOut") to a MAUI <see cref="Easing"/>,
    /// through MAUI's own converter.
    /// </summary>
    public class EasingTypeConverter : Microsoft.Maui.Converters.EasingTypeConverter
    {
    }

    /// <summary>
    /// An animation a popup plays as it is shown and hidden. This base only shows and hides the
    /// page; the subclasses move its content through MAUI's animation API.
    /// </summary>
    public abstract class BaseAnimation
    {
        private static Microsoft.Maui.Animations.IAnimationManager _fallbackManager;

        /// <summary>
        /// Gets or sets the length of the showing animation, in milliseconds.
        /// </summary>
        public uint DurationIn { get; set; } = 200;

        /// <summary>
        /// Gets or sets the length of the hiding animation, in milliseconds.
        /// </summary>
        public uint DurationOut { get; set; } = 200;

        /// <summary>
        /// Gets or sets the easing of the showing animation.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( EasingTypeConverter ) )]
        public Easing EasingIn { get; set; } = Easing.SinOut;

        /// <summary>
        /// Gets or sets the easing of the hiding animation.
        /// </summary>
        [System.ComponentModel.TypeConverter( typeof( EasingTypeConverter ) )]
        public Easing EasingOut { get; set; } = Easing.SinIn;

        /// <summary>
        /// Called before the popup is pushed: hides it until <see cref="Appearing"/> runs.
        /// </summary>
        /// <param name="content">The popup's content.</param>
        /// <param name="page">The popup.</param>
        public virtual void Preparing( View content, Mopups.Pages.PopupPage page )
        {
            HidePage( page );
        }

        /// <summary>
        /// Shows the popup and plays the showing animation.
        /// </summary>
        /// <param name="content">The popup's content.</param>
        /// <param name="page">The popup.</param>
        public virtual Task Appearing( View content, Mopups.Pages.PopupPage page )
        {
            ShowPage( page );

            return Task.CompletedTask;
        }

        /// <summary>
        /// Plays the hiding animation.
        /// </summary>
        /// <param name="content">The popup's content.</param>
        /// <param name="page">The popup.</param>
        public virtual Task Disappearing( View content, Mopups.Pages.PopupPage page )
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the page visible.
        /// </summary>
        /// <param name="page">The popup.</param>
        protected virtual void ShowPage( Page page )
        {
            page.IsVisible = true;
        }

        /// <summary>
        /// Makes the page invisible.
        /// </summary>
        /// <param name="page">The popup.</param>
        protected virtual void HidePage( Page page )
        {
            page.IsVisible = false;
        }

        /// <summary>
        /// Runs a MAUI animation on a view, with the animation manager of the app's MAUI context
        /// (or a ticker of its own when the view has none).
        /// </summary>
        /// <param name="view">The animated view.</param>
        /// <param name="animation">The animation.</param>
        /// <param name="length">The length in milliseconds.</param>
        /// <param name="easing">The easing.</param>
        /// <returns>A task that completes when the animation ends.</returns>
        protected static Task RunAsync( View view, Animation animation, uint length, Easing easing )
        {
            var context = view.Handler?.MauiContext ?? Application.Current?.Handler?.MauiContext;
            var manager = context?.Services.GetService( typeof( Microsoft.Maui.Animations.IAnimationManager ) ) as Microsoft.Maui.Animations.IAnimationManager
                ?? ( _fallbackManager ??= new Microsoft.Maui.Animations.AnimationManager( new Microsoft.Maui.Animations.Ticker() ) );
            var done = new TaskCompletionSource<bool>();

            view.Animate( "Popup", x => x, animation.GetCallback(), 16, length, easing, ( v, cancelled ) => done.TrySetResult( cancelled ), null, manager );

            return done.Task;
        }
    }
}

namespace Mopups.Animations
{
    /// <summary>
    /// Moves the popup's content in from an edge and back out to an edge.
    /// </summary>
    public class MoveAnimation : BaseAnimation
    {
        /// <summary>
        /// Creates an animation that moves in from and out to the bottom.
        /// </summary>
        public MoveAnimation() : this( MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom )
        {
        }

        /// <summary>
        /// Creates an animation that moves in from one edge and out to another.
        /// </summary>
        /// <param name="positionIn">The edge the content comes in from.</param>
        /// <param name="positionOut">The edge the content leaves to.</param>
        public MoveAnimation( MoveAnimationOptions positionIn, MoveAnimationOptions positionOut )
        {
            PositionIn = positionIn;
            PositionOut = positionOut;
        }

        /// <summary>
        /// Gets or sets the edge the content comes in from.
        /// </summary>
        public MoveAnimationOptions PositionIn { get; set; }

        /// <summary>
        /// Gets or sets the edge the content leaves to.
        /// </summary>
        public MoveAnimationOptions PositionOut { get; set; }

        /// <inheritdoc/>
        public override async Task Appearing( View content, Mopups.Pages.PopupPage page )
        {
            ShowPage( page );

            if ( content != null )
            {
                await RunAsync( content, Build( content, page, PositionIn, true ), DurationIn, EasingIn );
            }
        }

        /// <inheritdoc/>
        public override async Task Disappearing( View content, Mopups.Pages.PopupPage page )
        {
            if ( content != null )
            {
                await RunAsync( content, Build( content, page, PositionOut, false ), DurationOut, EasingOut );
            }
        }

        /// <summary>
        /// Builds the animation between the content's place and a point beyond the given edge.
        /// </summary>
        /// <param name="content">The popup's content.</param>
        /// <param name="page">The popup.</param>
        /// <param name="edge">The edge the content comes from or goes to.</param>
        /// <param name="comingIn"><c>true</c> while showing, <c>false</c> while hiding.</param>
        /// <returns>The animation to run on the content.</returns>
        protected virtual Animation Build( View content, Page page, MoveAnimationOptions edge, bool comingIn )
        {
            var width = page.Width > 0 ? page.Width : 400;
            var height = page.Height > 0 ? page.Height : 800;
            var x = edge == MoveAnimationOptions.Left ? -width : edge == MoveAnimationOptions.Right ? width : 0;
            var y = edge == MoveAnimationOptions.Top ? -height : edge == MoveAnimationOptions.Bottom ? height : 0;

            return new Animation
            {
                { 0, 1, new Animation( v => content.TranslationX = v, comingIn ? x : 0, comingIn ? 0 : x ) },
                { 0, 1, new Animation( v => content.TranslationY = v, comingIn ? y : 0, comingIn ? 0 : y ) }
            };
        }
    }

    /// <summary>
    /// Grows the popup's content from a smaller size while fading it in, and the reverse when the
    /// popup hides.
    /// </summary>
    public class ScaleAnimation : MoveAnimation
    {
        /// <summary>
        /// Creates a scale animation that stays in the centre.
        /// </summary>
        public ScaleAnimation() : base( MoveAnimationOptions.Center, MoveAnimationOptions.Center )
        {
        }

        /// <summary>
        /// Creates a scale animation that also moves in from and out to the given edges.
        /// </summary>
        /// <param name="positionIn">The edge the content comes in from.</param>
        /// <param name="positionOut">The edge the content leaves to.</param>
        public ScaleAnimation( MoveAnimationOptions positionIn, MoveAnimationOptions positionOut ) : base( positionIn, positionOut )
        {
        }

        /// <summary>
        /// Gets or sets the scale the content grows from.
        /// </summary>
        public double ScaleIn { get; set; } = 0.8;

        /// <summary>
        /// Gets or sets the scale the content shrinks to.
        /// </summary>
        public double ScaleOut { get; set; } = 0.8;

        /// <inheritdoc/>
        protected override Animation Build( View content, Page page, MoveAnimationOptions edge, bool comingIn )
        {
            var animation = base.Build( content, page, edge, comingIn );
            animation.Add( 0, 1, new Animation( v => content.Scale = v, comingIn ? ScaleIn : 1, comingIn ? 1 : ScaleOut ) );
            animation.Add( 0, 1, new Animation( v => content.Opacity = v, comingIn ? 0 : 1, comingIn ? 1 : 0 ) );

            return animation;
        }
    }
}
