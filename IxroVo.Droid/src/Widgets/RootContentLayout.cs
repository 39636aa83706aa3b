/*
 * Builds the activity's root view: the app content inside a padded frame, a splash image above it,
 * and two coloured strips over the status and navigation bar areas. Window insets set the strip
 * heights and the content padding so content sits between the system bars. When the page asks for
 * full screen, the padding is removed instead. Most inset changes are applied at once, but a
 * bottom inset that grows by 100 dp or more is animated over 250 ms by two update listeners. A
 * pre-draw listener can skip a set number of draws.
 */
using System;

using Android.Animation;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms.Platform.Android;

using Math = System.Math;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Children are added in drawing order: content, splash, status strip, navigation strip. Both
    /// strips therefore draw over the content and the splash.
    /// </summary>
    public class RootContentLayout : FrameLayout
    {
        private bool _pageWantsFullscreen;
        private readonly View _contentLayout;
        private readonly ImageView _splashView;
        private PreDrawFlickerFix _flickerFix;
        /// <summary>
        /// Last applied insets, used to skip work when identical insets arrive again. A null value
        /// forces the next non-fullscreen pass to apply.
        /// </summary>
        private Rect _lastInsetsRect;

        /// <summary>
        /// Guards _contentInsetsAnimator, which a background task also clears when an animation
        /// ends.
        /// </summary>
        private readonly object _contentPaddingAnimatorLock = new object();
        private ValueAnimator _contentInsetsAnimator;

        public bool PageWantsFullscreen
        {
            get => _pageWantsFullscreen;

            // Hides the status strip in full screen mode and requests a new insets pass so the
            // padding is recalculated.
            set
            {
                _pageWantsFullscreen = value;
                StatusBarBackgroundView.Visibility = ( _pageWantsFullscreen ? ViewStates.Invisible : ViewStates.Visible );
                RequestApplyInsets();
            }
        }

        public View StatusBarBackgroundView { get; }
        public View NavigationBarBackgroundView { get; }
        public View ContentView { get; }

        public RootContentLayout( Android.Content.Context context, View contentView ) : base( context )
        {
            ContentView = contentView;

            _flickerFix = new PreDrawFlickerFix();
            ViewTreeObserver.AddOnPreDrawListener( _flickerFix );

            _contentLayout = new FrameLayout( context );

            ( _contentLayout as FrameLayout ).AddView( contentView, new ViewGroup.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent ) );

            _splashView = new ImageView( context );
            _splashView.SetScaleType( ImageView.ScaleType.CenterCrop );
            _splashView.SetImageDrawable( context.GetDrawable( Resource.Drawable.window_background ) );

            StatusBarBackgroundView = new View( context );

            // Uses the app's bar colour setting, falling back to the given hex colour.
            var barBackgroundColor = AppState.Current.AppearanceSettings.BarBackgroundColor.AsColorOrDefault( "#1976D2" );
            StatusBarBackgroundView.SetBackgroundColor( barBackgroundColor.ToAndroid() );

            NavigationBarBackgroundView = new View( context );
            NavigationBarBackgroundView.SetBackgroundColor( Android.Graphics.Color.Black );

            AddView( _contentLayout , new ViewGroup.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent ) );
            AddView( _splashView, new ViewGroup.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent ) );
            // Height 0 until the first insets pass sets it to the top inset.
            AddView( StatusBarBackgroundView, new ViewGroup.LayoutParams( ViewGroup.LayoutParams.MatchParent, 0 ) );
            // Pinned to the bottom edge; its height follows the bottom inset.
            AddView( NavigationBarBackgroundView, new LayoutParams( ViewGroup.LayoutParams.MatchParent, 0 )
            {
                Gravity = GravityFlags.Bottom
            } );
        }

        /// <summary>
        /// Always sizes the status strip to the top inset. In full screen mode it cancels any
        /// animation, sizes the navigation strip, removes the content padding and returns the
        /// insets unconsumed. Otherwise it applies only changed insets and consumes them so they
        /// are not applied again further down.
        /// </summary>
        public override WindowInsets OnApplyWindowInsets( WindowInsets insets )
        {
            var statusLp = StatusBarBackgroundView.LayoutParameters;
            statusLp.Height = insets.SystemWindowInsetTop;
            StatusBarBackgroundView.LayoutParameters = statusLp;

            if ( PageWantsFullscreen )
            {
                lock ( _contentPaddingAnimatorLock )
                {
                    if ( _contentInsetsAnimator != null )
                    {
                        _contentInsetsAnimator.Cancel();
                        _contentInsetsAnimator = null;
                    }
                }

                var navLp = NavigationBarBackgroundView.LayoutParameters;
                navLp.Height = insets.SystemWindowInsetBottom;
                NavigationBarBackgroundView.LayoutParameters = navLp;
                _contentLayout.SetPadding( 0, 0, 0, 0 );
                // Cleared so that leaving full screen mode always reapplies the padding, even for
                // unchanged insets.
                _lastInsetsRect = null;
                return insets;
            }

            var insetsChanged = _lastInsetsRect is null || _lastInsetsRect.Left != insets.SystemWindowInsetLeft || _lastInsetsRect.Top != insets.SystemWindowInsetTop || _lastInsetsRect.Right != insets.SystemWindowInsetRight || _lastInsetsRect.Bottom != insets.SystemWindowInsetBottom;

            if ( insetsChanged )
            {
                _lastInsetsRect = new Rect( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );

                // Positive when the bottom inset shrinks. A shrink, or growth under 100 dp, is
                // applied at once. Example: padding 48 px and new inset 0 gives +48, applied
                // immediately. Padding 0 and new inset 300 px at density 2 is 150 dp of growth, so
                // it animates.
                var currentToNewBottomDiff = _contentLayout.PaddingBottom - insets.SystemWindowInsetBottom;
                var isNavBarGestures = currentToNewBottomDiff > 0 || Context.FromPixels( Math.Abs( currentToNewBottomDiff ) ) < 100;
                if ( isNavBarGestures )
                {
                    lock ( _contentPaddingAnimatorLock )
                    {
                        if ( _contentInsetsAnimator != null )
                        {
                            _contentInsetsAnimator.Cancel();
                            _contentInsetsAnimator = null;
                        }
                    }

                    var navLp = NavigationBarBackgroundView.LayoutParameters;
                    navLp.Height = insets.SystemWindowInsetBottom;
                    NavigationBarBackgroundView.LayoutParameters = navLp;

                    _contentLayout.SetPadding( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );
                }
                else
                {
                    var startRect = new Rect( _contentLayout.PaddingLeft, _contentLayout.PaddingTop, _contentLayout.PaddingRight, _contentLayout.PaddingBottom );
                    var endRect = new Rect( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );

                    // Any running animation is cancelled first, so only one animator drives the
                    // padding. The strip animates from its current measured height.
                    lock ( _contentPaddingAnimatorLock )
                    {
                        if ( _contentInsetsAnimator != null )
                        {
                            _contentInsetsAnimator.Cancel();
                            _contentInsetsAnimator = null;
                        }
                        _contentInsetsAnimator = ValueAnimator.OfFloat( 0, 1 ); // start at 0% and go to 100% over the course of 250 ms
                        _contentInsetsAnimator.SetDuration( 250 );
                        _contentInsetsAnimator.AddUpdateListener( new HeightAnimationListener( NavigationBarBackgroundView, NavigationBarBackgroundView.Height, insets.SystemWindowInsetBottom ) ); // height
                        _contentInsetsAnimator.AddUpdateListener( new PaddingAnimationListener( _contentLayout, startRect, endRect ) );
                        // Cleared on a background task under the lock, and only if no newer
                        // animator has replaced this one in the meantime.
                        _contentInsetsAnimator.AnimationEnd += ( sender, args ) =>
                        {
                            System.Threading.Tasks.Task.Run( () =>
                            {
                                lock ( _contentPaddingAnimatorLock )
                                {
                                    if ( _contentInsetsAnimator == sender )
                                    {
                                        _contentInsetsAnimator = null;
                                    }
                                }
                            } );
                        };
                        _contentInsetsAnimator.Start();
                    }
                }
            }

            return insets.ConsumeSystemWindowInsets();
        }

        public void SetStatusBarColor( Color color )
        {
            StatusBarBackgroundView.SetBackgroundColor( color );
        }

        public void SetNavigationBarColor( Color color )
        {
            NavigationBarBackgroundView.SetBackgroundColor( color );
        }

        public void HideSplash()
        {
            _splashView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Returning false from OnPreDraw cancels that draw. With SkipNextPaint at 3, the next
        /// three draws are skipped and then drawing resumes.
        /// </summary>
        class PreDrawFlickerFix : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
        {
            public int SkipNextPaint { get; set; }

            public bool OnPreDraw()
            {
                if ( SkipNextPaint > 0 )
                {
                    SkipNextPaint--;
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Interpolates the view's height linearly with the animation fraction. Example: from 0 to
        /// 96 at fraction 0.25 gives 24.
        /// </summary>
        class HeightAnimationListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            private readonly View _view;
            private readonly int _fromHeight;
            private readonly int _toHeight;

            public HeightAnimationListener( View view, int fromHeight, int toHeight )
            {
                _view = view;
                _fromHeight = fromHeight;
                _toHeight = toHeight;
            }

            public void OnAnimationUpdate( ValueAnimator animation )
            {
                // At the final frame the exact target is set, so rounding cannot leave the height
                // off by a pixel.
                if ( animation.AnimatedFraction == 1 )
                {
                    var lp = _view.LayoutParameters;
                    lp.Height = _toHeight;
                    _view.LayoutParameters = lp;
                }
                else
                {
                    var lp = _view.LayoutParameters;

                    lp.Height = _fromHeight + ( int ) Math.Round( ( _toHeight - _fromHeight ) * animation.AnimatedFraction );
                    _view.LayoutParameters = lp;
                }
            }
        }

        /// <summary>
        /// Applies the same linear interpolation to each padding side. Example: bottom from 0 to
        /// 200 at fraction 0.5 gives 100. The exact target is set at the final frame.
        /// </summary>
        class PaddingAnimationListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            private readonly View _view;
            private readonly Rect _fromPadding;
            private readonly Rect _toPadding;

            public PaddingAnimationListener( View view, Rect fromPadding, Rect toPadding )
            {
                _view = view;
                _fromPadding = fromPadding;
                _toPadding = toPadding;
            }

            public void OnAnimationUpdate( ValueAnimator animation )
            {
                if ( animation.AnimatedFraction == 1 )
                {
                    _view.SetPadding( _toPadding.Left, _toPadding.Top, _toPadding.Right, _toPadding.Bottom );
                }
                else
                {
                    var left = _fromPadding.Left + (int)Math.Round( ( _toPadding.Left - _fromPadding.Left ) * animation.AnimatedFraction );
                    var top = _fromPadding.Top + ( int ) Math.Round( ( _toPadding.Top - _fromPadding.Top ) * animation.AnimatedFraction );
                    var right = _fromPadding.Right + ( int ) Math.Round( ( _toPadding.Right - _fromPadding.Right ) * animation.AnimatedFraction );
                    var bottom = _fromPadding.Bottom + ( int ) Math.Round( ( _toPadding.Bottom - _fromPadding.Bottom ) * animation.AnimatedFraction );

                    _view.SetPadding( left, top, right, bottom );
                }
            }
        }
    }
}
