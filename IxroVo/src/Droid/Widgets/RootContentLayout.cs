using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Platform;
using IxroVo.UI.Shells;
using System;
using System.Threading.Tasks;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Root view: content, splash overlay, and coloured views painted behind the status and
    /// navigation bars, with padding driven by window insets.
    /// </summary>
    public class RootContentLayout : FrameLayout
    {
        #region Fields

        bool _navigationBarHidden = false;
        private View _contentLayout;
        private ImageView _splashView;

        private readonly PreDrawFlickerFix _flickerFix;

        private readonly object _contentPaddingAnimatorLock = new object();

        Rect _lastInsetsRect = null;
        ValueAnimator _contentInsetsAnimator = null;

        #endregion

        #region Properties

        /// <summary>
        /// Clearing _lastInsetsRect makes the next insets pass apply again even when the inset
        /// values are unchanged.
        /// </summary>
        public bool NavigationBarHidden
        {
            get => _navigationBarHidden;
            set
            {
                _navigationBarHidden = value;
                StatusBarBackgroundView.Visibility = _navigationBarHidden ? ViewStates.Invisible : ViewStates.Visible;
                _lastInsetsRect = null;
                this.RequestApplyInsets();
            }
        }

        public Android.Views.View StatusBarBackgroundView { get; }

        public Android.Views.View NavigationBarBackgroundView { get; }

        public Android.Views.View ContentView { get; }

        #endregion

        #region Events

        public event EventHandler<KeyboardChangeEventArgs> OnKeyboardChange;

        #endregion EventProps

        #region Constructors

        public RootContentLayout( Context context, View contentView, bool showSplash ) : base( context )
        {
            ContentView = contentView;

            _flickerFix = new PreDrawFlickerFix();
            ViewTreeObserver.AddOnPreDrawListener( _flickerFix );

            _contentLayout = new FrameLayout( context );
            ( ( FrameLayout ) _contentLayout ).AddView( contentView, new LayoutParams( -1, -1 ) );

            _splashView = new ImageView( context );
            _splashView.SetScaleType( ImageView.ScaleType.CenterCrop );
            _splashView.SetImageDrawable( context.GetDrawable( Resource.Drawable.splash ) );

            if ( showSplash == false )
            {
                HideSplash();
            }

            StatusBarBackgroundView = new Android.Views.View( context );
            // Falls back to "#1976D2" when the bar colour setting is missing or cannot be read as
            // a colour.
            var statusBarColor = AppState.Current.AppearanceSettings.BarBackgroundColor.AsColorOrDefault( "#1976D2" );
            StatusBarBackgroundView.SetBackgroundColor( statusBarColor.ToAndroid() );

            NavigationBarBackgroundView = new Android.Views.View( context );
            NavigationBarBackgroundView.SetBackgroundColor( Microsoft.Maui.Graphics.Colors.Black.ToPlatform() );

            // This will always take up the whole screen.
            this.AddView(_contentLayout, new LayoutParams( -1, -1 ) );

            // This will always be pinned to the whole screen as we don't want the app to show through while it's loading up.
            this.AddView(_splashView, new LayoutParams( -1, -1 ) );

            // This will be the same height as the status bar.
            this.AddView( StatusBarBackgroundView, new LayoutParams( -1, 0 ) );

            // This will change its height to match the size of the bottom navigation bar
            this.AddView( NavigationBarBackgroundView, new LayoutParams( -1, 0 ) { Gravity = GravityFlags.Bottom } );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Applies the custom window insets.
        /// </summary>
        /// <param name="insets">The insets to be applied.</param>
        /// <returns>The final window insets to be passed on to children.</returns>
        private WindowInsets ApplyCustomWindowInsets( WindowInsets insets )
        {
            // Top is same no matter what.
            UpdateStatusBarLayout( insets.SystemWindowInsetTop );

            if ( NavigationBarHidden )
            {
                return ApplyFullScreenInsets( insets );
            }
            else
            {
                return ApplyStandardInsets( insets );
            }
        }

        /// <summary>
        /// Applies the standard insets.
        /// </summary>
        /// <param name="insets">The insets to be applied.</param>
        /// <returns>The final window insets to be passed on to children.</returns>
        private WindowInsets ApplyStandardInsets(WindowInsets insets)
        {
            if ( HasPaddingChanged( insets ) == true )
            {
                _lastInsetsRect = new Rect( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );

                var paddingDifference = _contentLayout.PaddingBottom - insets.SystemWindowInsetBottom;
                // Shrinking padding, or growth under 100 dp, is applied at once; growth of 100 dp
                // or more is treated as the keyboard opening and animated. e.g. bottom going from
                // 48 to 900 px at density 3 is about 284 dp, so it animates.
                if ( paddingDifference > 0 || Microsoft.Maui.Platform.ContextExtensions.FromPixels( Context, Math.Abs( paddingDifference ) ) < 100 )
                {
                    HandleStandardTransition( insets, false );
                }
                else
                {
                    HandleKeyboardTransition( insets, false );
                }
            }

            // Insets are consumed here so child views do not add their own padding for the system
            // bars.
            return insets.ConsumeSystemWindowInsets();
        }

        /// <summary>
        /// Applies the full screen insets. This is when navigation and status bars are hidden.
        /// </summary>
        /// <param name="insets">The insets to be applied.</param>
        /// <returns>The final window insets to be passed on to children.</returns>
        private WindowInsets ApplyFullScreenInsets( WindowInsets insets )
        {
            // Bottom is different because we want to make the background of the navigation area stretch to the bottom
            // of the screen, while not adding padding. So resize the bottom area so it does that.

            // Make the bottom of content area shrink to fit.
            var bottomLayoutParams = NavigationBarBackgroundView.LayoutParameters;
            // In full screen the navigation background is resized right away, with no animation.
            bottomLayoutParams.Height = insets.SystemWindowInsetBottom;
            NavigationBarBackgroundView.LayoutParameters = bottomLayoutParams;

            // Since the view is going to go into landscape full screen (hiding the nav and statusbar),
            // we want to make sure the layout bounds cover the whole screen.
            if ( HasPaddingChanged( insets ) == true )
            {
                _lastInsetsRect = new Rect( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );

                var paddingDifference = _contentLayout.PaddingBottom - insets.SystemWindowInsetBottom;
                if ( paddingDifference > 0 || Microsoft.Maui.Platform.ContextExtensions.FromPixels( Context, Math.Abs( paddingDifference ) ) < 100 )
                {
                    HandleStandardTransition( insets, true );
                }
                else
                {
                    HandleKeyboardTransition( insets, true );
                }
            }

            return insets.ConsumeSystemWindowInsets();
        }

        /// <summary>
        /// Checks if the inset values have changed from the last run.
        /// </summary>
        /// <param name="insets">The insets.</param>
        private bool HasPaddingChanged(WindowInsets insets)
        {
            // A null last rect always counts as changed, so the first pass and a forced pass
            // always apply.
            return _lastInsetsRect == null
                || _lastInsetsRect.Left != insets.SystemWindowInsetLeft
                || _lastInsetsRect.Top != insets.SystemWindowInsetTop
                || _lastInsetsRect.Right != insets.SystemWindowInsetRight
                || _lastInsetsRect.Bottom != insets.SystemWindowInsetBottom;
        }

        /// <summary>
        /// Starts the padding of an animation to the view, and will also keep the action bar size in sync
        /// with the window insets.
        /// </summary>
        /// <param name="fromPadding">The starting padding.</param>
        /// <param name="toPadding">The ending padding.</param>
        /// <param name="insets">The window insets.</param>
        private void StartPaddingAnimation( Rect fromPadding, Rect toPadding, WindowInsets insets )
        {
            // The lock is needed because the end handler clears the reference from a thread-pool
            // task; any running animation is cancelled so only one runs at a time.
            lock ( _contentPaddingAnimatorLock )
            {
                if ( _contentInsetsAnimator != null )
                {
                    _contentInsetsAnimator.Cancel();
                    _contentInsetsAnimator = null;
                }

                _contentInsetsAnimator = ValueAnimator.OfFloat( new float[] { 0, 1 } );
                _contentInsetsAnimator.SetDuration( 250 );

                _contentInsetsAnimator.AddUpdateListener( new HeightAnimationListener( NavigationBarBackgroundView, NavigationBarBackgroundView.Height, insets.SystemWindowInsetBottom ) );
                _contentInsetsAnimator.AddUpdateListener( new PaddingAnimationListener( this._contentLayout, fromPadding, toPadding ) );
                _contentInsetsAnimator.AnimationEnd += ( sender, args ) =>
                {
                    // Clear the animator reference on a separate task to avoid locking up the UI thread
                    Task.Run( () =>
                    {
                        lock ( this._contentPaddingAnimatorLock )
                        {
                            // Only clears the field if it still refers to this animator, so an
                            // animator started in the meantime is not dropped.
                            if ( this._contentInsetsAnimator == sender )
                            {
                                this._contentInsetsAnimator = null;
                            }
                        }
                    } );
                };

                _contentInsetsAnimator.Start();
            }
        }

        /// <summary>
        /// Handles the standard transition of the safe areas.
        /// </summary>
        private void HandleStandardTransition( WindowInsets insets, bool fullScreen )
        {
            lock ( _contentPaddingAnimatorLock )
            {
                if ( _contentInsetsAnimator != null )
                {
                    _contentInsetsAnimator.Cancel();
                    _contentInsetsAnimator = null;
                }
            }

            // Make the bottom of content area shrink to fit UNLESS
            // the navigation bar is hidden
            var layoutParams = NavigationBarBackgroundView.LayoutParameters;
            var oldBottomHeight = layoutParams.Height;
            layoutParams.Height = insets.SystemWindowInsetBottom;
            NavigationBarBackgroundView.LayoutParameters = layoutParams;

            // if this is full screen, the entire screen needs to be taken up (no insets)
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;

            if ( fullScreen == false )
            {
                left = insets.SystemWindowInsetLeft;
                top = insets.SystemWindowInsetTop;
                right = insets.SystemWindowInsetRight;
            }

            // In full screen the bottom padding is kept only when the main page is a TabbedShell,
            // so the tabs stay above the navigation bar.
            bottom = Microsoft.Maui.Controls.Application.Current.MainPage is TabbedShell || fullScreen == false
                ? insets.SystemWindowInsetBottom
                : 0;

            this._contentLayout.SetPadding( left, top, right, bottom );
            // Subscribers are told about the change even though it is applied at once without
            // animation.
            this.OnKeyboardChange?.Invoke( this, new KeyboardChangeEventArgs { FromHeight = oldBottomHeight, ToHeight = layoutParams.Height } );
        }

        /// <summary>
        /// Handles the keyboard transition from one height to another.
        /// </summary>
        private void HandleKeyboardTransition( WindowInsets insets, bool fullScreen )
        {
            var fromPadding = new Rect( _contentLayout.PaddingLeft, _contentLayout.PaddingTop, _contentLayout.PaddingRight, _contentLayout.PaddingBottom );

            Rect toPadding;
            if ( fullScreen == true )
            {
                toPadding = new Rect( 0, 0, 0, insets.SystemWindowInsetBottom );
            }
            else
            {
                toPadding = new Rect( insets.SystemWindowInsetLeft, insets.SystemWindowInsetTop, insets.SystemWindowInsetRight, insets.SystemWindowInsetBottom );
            }

            // Raised before the animation starts, so subscribers get the final bottom value
            // straight away.
            OnKeyboardChange?.Invoke( this, new KeyboardChangeEventArgs { FromHeight = fromPadding.Bottom, ToHeight = toPadding.Bottom } );
            StartPaddingAnimation( fromPadding, toPadding, insets );
        }

        /// <summary>
        /// Updates the height of the status bar layout.
        /// </summary>
        /// <param name="topInset">The top inset.</param>
        private void UpdateStatusBarLayout( int topInset )
        {
            var statusBarLayoutParams = StatusBarBackgroundView.LayoutParameters;
            statusBarLayoutParams.Height = topInset;
            StatusBarBackgroundView.LayoutParameters = statusBarLayoutParams;
        }

        #endregion

        #region Base Method Overrides

        public override WindowInsets OnApplyWindowInsets( WindowInsets insets )
        {
            return ApplyCustomWindowInsets( insets );
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Sets the color of the status bar.
        /// </summary>
        /// <param name="color">The color of the status bar.</param>
        public void SetStatusBarColor( Android.Graphics.Color color )
        {
            this.StatusBarBackgroundView.SetBackgroundColor( color);
        }

        /// <summary>
        /// Sets the color of the navigation bar.
        /// </summary>
        /// <param name="color">The color of the statusvbar.</param>
        public void SetNavigationBarColor( Android.Graphics.Color color )
        {
            this.NavigationBarBackgroundView.SetBackgroundColor( color );
        }

        public void HideSplash()
        {
            _splashView.Visibility = ViewStates.Gone;
        }


        #endregion

        #region Helper Classes


        /// <summary>
        /// A predraw objet that can be configured to skip a specific number of paints.
        /// </summary>
        class PreDrawFlickerFix : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
        {
            /// <summary>
            /// How many times should we skip the next paint completes.
            /// </summary>
            public int SkipNextPaint { get; set; } = 0;

            /// <summary>
            /// Returning false cancels that frame's draw; while SkipNextPaint is 0 every frame is
            /// drawn.
            /// </summary>
            public bool OnPreDraw()
            {
                if ( SkipNextPaint > 0 )
                {
                    SkipNextPaint--;
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Used to animate a View between two heights.
        /// </summary>
        class HeightAnimationListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            Android.Views.View _view;
            int _fromHeight;
            int _toHeight;

            /// <summary>
            /// Instantiate the object with the view to be animated
            /// </summary>
            public HeightAnimationListener(Android.Views.View view, int fromHeight, int toHeight)
            {
                _view = view;
                _fromHeight = fromHeight;
                _toHeight = toHeight;
            }

            /// <summary>
            /// This is where we actually set the new height on the view, for every animation step
            /// </summary>
            public void OnAnimationUpdate( ValueAnimator animation )
            {
                // The last frame sets the target exactly so rounding cannot leave it a pixel
                // short.
                if (animation.AnimatedFraction == 1.0f)
                {
                    var param = _view.LayoutParameters;
                    param.Height = _toHeight;

                    _view.LayoutParameters = param;
                }
                else
                {
                    var param = _view.LayoutParameters;
                    // e.g. from 0 to 900 at fraction 0.5 gives a height of 450.
                    param.Height = _fromHeight + ( int ) Math.Round( ( _toHeight - _fromHeight) * animation.AnimatedFraction );

                    _view.LayoutParameters = param;
                }
            }
        }

        /// <summary>
        /// Steps every padding edge from its start to its end value along with the animation
        /// fraction.
        /// </summary>
        class PaddingAnimationListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
        {
            Android.Views.View _view;
            Rect _fromPadding;
            Rect _toPadding;

            /// <summary>
            /// Instantiate the object with the view to be animated
            /// </summary>
            public PaddingAnimationListener( Android.Views.View view, Rect fromPadding, Rect toPadding )
            {
                _view = view;
                _fromPadding = fromPadding;
                _toPadding = toPadding;
            }

            /// <summary>
            /// This is where we actually set the new padding on the view, for every animation step
            /// </summary>
            public void OnAnimationUpdate( ValueAnimator animation )
            {
                if ( animation.AnimatedFraction == 1.0f )
                {
                    _view.SetPadding( _toPadding.Left, _toPadding.Top, _toPadding.Right, _toPadding.Bottom );
                }
                else
                {
                    var left = _fromPadding.Left + ( int ) Math.Round( ( _toPadding.Left - _fromPadding.Left ) * animation.AnimatedFraction );
                    var top = _fromPadding.Top + ( int ) Math.Round( ( _toPadding.Top - _fromPadding.Top ) * animation.AnimatedFraction );
                    var right = _fromPadding.Right + ( int ) Math.Round( ( _toPadding.Right - _fromPadding.Right ) * animation.AnimatedFraction );
                    var bottom = _fromPadding.Bottom + ( int ) Math.Round( ( _toPadding.Bottom - _fromPadding.Bottom ) * animation.AnimatedFraction );

                    _view.SetPadding( left, top, right, bottom );
                }
            }
        }

        #endregion
    }

}
