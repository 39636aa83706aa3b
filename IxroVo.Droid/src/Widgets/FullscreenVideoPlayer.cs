using System;

using Android.Content;
using Android.Gms.Cast.Framework;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using IxroVo.UI.Views;

using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Plays video fullscreen with overlay controls. When a cast session is active, playback,
    /// seeking and position come from the cast session instead of the local MediaPlayer.
    /// </summary>
    public class FullscreenVideoPlayer : FullscreenVideoView, View.IOnTouchListener, SeekBar.IOnSeekBarChangeListener, ICastSource
    {
        #region Properties

        /// <summary>
        /// All timers post to the main looper, so their callbacks run on the UI thread and can
        /// touch views directly.
        /// </summary>
        private static readonly Android.OS.Handler TimerThread = new Android.OS.Handler( Android.OS.Looper.MainLooper );

        /// <summary>
        /// The view that contains the playback controls.
        /// </summary>
        private View _controlsView = null;

        /// <summary>
        /// The view that goes on top of the video.
        /// </summary>
        private View _overlayView = null;

        /// <summary>
        /// The runnable object for updating the native timer.
        /// </summary>
        private readonly Java.Lang.Runnable _updateTimeRunnable;

        /// <summary>
        /// The runnable object for managing auto-hiding of the controls.
        /// </summary>
        private readonly Java.Lang.Runnable _autoHideControlsRunnable;

        /// <summary>
        /// The view that is displayed with the video is casting.
        /// </summary>
        private View _castView = null;

        /// <summary>
        /// Indicates if we should start casting when we become available.
        /// </summary>
        private bool _castAutoplay = false;

        /// <summary>
        /// The gesture detector used to determine if the user has double-tapped on the video.
        /// </summary>
        private GestureDetector _gestureDetector;

        /// <summary>
        /// When IsCasting is true this reports the actual playback state.
        /// </summary>
        public override bool IsPlaying
        {
            get
            {
                if ( IsCasting )
                {
                    // While casting, the local player stays paused, so only the cast session knows
                    // the real playback state.
                    return SessionManagerListener.Instance.IsPlaying;
                }
                else
                {
                    return base.IsPlaying;
                }
            }
        }

        /// <summary>
        /// Gets or sets the view that contains the playback controls.
        /// </summary>
        /// <value>
        /// The view that contains the playback controls.
        /// </value>
        public Android.Views.View ControlsView
        {
            get
            {
                return _controlsView;
            }
            set
            {
                // Setting the same view again does nothing, so it is not removed and added a
                // second time.
                if ( _controlsView == value )
                {
                    return;
                }

                if ( _controlsView != null )
                {
                    RemoveView( _controlsView );
                }

                _controlsView = value;

                if ( _controlsView != null )
                {
                    AddView( _controlsView, new LayoutParams( LayoutParams.MatchParent, LayoutParams.MatchParent ) );
                    // The view order is restored after each add, because a newly added view would
                    // otherwise sit above the controls.
                    UpdateChildViewOrder();
                }
            }
        }

        /// <summary>
        /// Gets or sets the view that goes on top of the video.
        /// </summary>
        /// <value>
        /// The view that goes on top of the video.
        /// </value>
        public Android.Views.View OverlayView
        {
            get
            {
                return _overlayView;
            }
            set
            {
                if ( _overlayView == value )
                {
                    return;
                }

                if ( _overlayView != null )
                {
                    RemoveView( _overlayView );
                }

                _overlayView = value;

                if ( _overlayView != null )
                {
                    AddView( _overlayView, new LayoutParams( LayoutParams.MatchParent, LayoutParams.MatchParent ) );
                    UpdateChildViewOrder();
                }
            }
        }

        /// <summary>
        /// Called when the playback position of the video changes.
        /// </summary>
        public event EventHandler PositionChanged;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FullscreenVideoPlayer" /> class.
        /// </summary>
        /// <param name="context">The context the player will be displayed in.</param>
        public FullscreenVideoPlayer( Context context ) : base( context )
        {
            _updateTimeRunnable = new Java.Lang.Runnable( UpdateCounterTimer );
            _autoHideControlsRunnable = new Java.Lang.Runnable( AutoHideControlsTimer );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullscreenVideoPlayer" /> class.
        /// </summary>
        /// <param name="context">The context the player will be displayed in.</param>
        /// <param name="attrs">The XML attributes to apply to the player.</param>
        public FullscreenVideoPlayer( Context context, IAttributeSet attrs ) : base( context, attrs )
        {
            _updateTimeRunnable = new Java.Lang.Runnable( UpdateCounterTimer );
            _autoHideControlsRunnable = new Java.Lang.Runnable( AutoHideControlsTimer );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FullscreenVideoPlayer" /> class.
        /// </summary>
        /// <param name="context">The context the player will be displayed in.</param>
        /// <param name="attrs">The XML attributes to apply to the player.</param>
        /// <param name="defStyleAttr">A resource identifier containing the XML attributes to apply to the player.</param>
        public FullscreenVideoPlayer( Context context, IAttributeSet attrs, int defStyleAttr ) : base( context, attrs, defStyleAttr )
        {
            _updateTimeRunnable = new Java.Lang.Runnable( UpdateCounterTimer );
            _autoHideControlsRunnable = new Java.Lang.Runnable( AutoHideControlsTimer );
        }

        /// <summary>
        /// Starts the timer that will trigger the <see cref="UpdateCounterTimer"/> method
        /// after a short delay.
        /// </summary>
        private void StartCounter()
        {
            // The counter ticks every 200 ms; each tick schedules the next one, so only
            // StopCounter ends the loop.
            TimerThread.PostDelayed( _updateTimeRunnable, 200 );
        }

        /// <summary>
        /// Stops the timer that triggers the <see cref="UpdateCounterTimer"/> method.
        /// </summary>
        private void StopCounter()
        {
            TimerThread.RemoveCallbacks( _updateTimeRunnable );
        }

        /// <summary>
        /// The method that is triggered when the update counter timer fires.
        /// </summary>
        private void UpdateCounterTimer()
        {
            UpdateCounter();

            // This reposts itself without any check, so the timer keeps running until something
            // calls StopCounter.
            TimerThread.PostDelayed( _updateTimeRunnable, 200 );
        }

        /// <summary>
        /// Updates the <see cref="CurrentPosition" /> property and triggers the
        /// <see cref="PositionChanged"/> event if the player is not casting.
        /// </summary>
        private void UpdateCounter()
        {
            if ( !IsCasting )
            {
                // While casting, the position comes from CastSessionProgress instead, so the local
                // player's position is ignored.
                CurrentPosition = MediaPlayer?.CurrentPosition ?? 0;

                PositionChanged?.Invoke( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Updates the child view order so that the <see cref="OverlayView"/> is above
        /// the video and the <see cref="ControlsView"/> is on top of that.
        /// </summary>
        private void UpdateChildViewOrder()
        {
            if ( OverlayView != null )
            {
                // The controls are brought to front last, so they always stay above the overlay
                // and the cast view.
                BringChildToFront( OverlayView );
            }

            if ( ControlsView != null )
            {
                BringChildToFront( ControlsView );
            }
        }

        /// <summary>
        /// Hides the specified view using an animation to fade it out.
        /// </summary>
        /// <param name="view">The view to be hidden.</param>
        private void HideOverlayControl( View view )
        {
            view.ClearAnimation();
            view.Animate()
                .SetDuration( 250 )
                .Alpha( 0 )
                .WithEndAction( new Java.Lang.Runnable( () =>
                {
                    view.Visibility = ViewStates.Invisible;
                } ) );
        }

        /// <summary>
        /// Shows the specified view using an animation to fade it in.
        /// </summary>
        /// <param name="view">The view to be shown.</param>
        private void ShowOverlayControl( View view )
        {
            view.ClearAnimation();
            // The view must be made visible before the fade-in starts, or the alpha animation
            // would not be seen.
            view.Visibility = ViewStates.Visible;
            view.Animate()
                .SetDuration( 250 )
                .Alpha( 1 );
        }

        /// <summary>
        /// Hides the playback controls.
        /// </summary>
        private void HideControls()
        {
            if ( ControlsView != null )
            {
                HideOverlayControl( ControlsView );
            }

            CancelAutoHideControls();
        }

        /// <summary>
        /// Shows the playback controls
        /// </summary>
        private void ShowControls()
        {
            if ( ControlsView != null )
            {
                ShowOverlayControl( ControlsView );
            }

            AutoHideControls();
        }

        /// <summary>
        /// Stops the timer that will trigger the <see cref="AutoHideControlsTimer"/> method.
        /// </summary>
        private void CancelAutoHideControls()
        {
            if ( _autoHideControlsRunnable != null )
            {
                TimerThread.RemoveCallbacks( _autoHideControlsRunnable );
            }
        }

        /// <summary>
        /// Start the timer that will trigger the <see cref="AutoHideControlsTimer"/> method
        /// after a short delay has elapsed.
        /// </summary>
        private void AutoHideControls()
        {
            CancelAutoHideControls();

            if ( !IsCasting )
            {
                // While casting, the controls are never auto-hidden, so the user can keep
                // controlling the remote playback.
                TimerThread.PostDelayed( _autoHideControlsRunnable, 2500 );
            }
        }

        /// <summary>
        /// Ensure no auto-hide is in progress while the volume control is visible.
        /// </summary>
        internal void VolumeControlShown()
        {
            CancelAutoHideControls();
        }

        /// <summary>
        /// Restart the auto-hide timer when the volume control is hidden.
        /// </summary>
        internal void VolumeControlHidden()
        {
            AutoHideControls();
        }

        /// <summary>
        /// Toggles the HIdden/Visible state of the playback controls.
        /// </summary>
        private void ToggleControls()
        {
            // Controls still fading out have an alpha above 0 and count as showing. While casting,
            // a tap always shows the controls.
            bool isShowing = ControlsView.Visibility == ViewStates.Visible && ControlsView.Alpha > 0;

            if ( isShowing && !IsCasting )
            {
                HideControls();
            }
            else
            {
                ShowControls();
            }
        }

        /// <summary>
        /// Automatically hides the controls in response to the timer firing.
        /// </summary>
        private void AutoHideControlsTimer()
        {
            HideControls();
        }

        /// <summary>
        /// Sets whether the player is rendered fullscreen.
        /// </summary>
        /// <param name="fullscreen">True if the player should be fullscreen.</param>
        public override void SetFullscreen( bool fullscreen )
        {
            base.SetFullscreen( fullscreen );

            // This additional code is needed for the situation where we get the Prepared event
            // after we become visible. The playback controls are normally automatically shown
            // when we are prepared, but if we are already visible such that we do not get a
            // second Prepared we will not show the controls.
            if ( IsFullscreen && ControlsView != null && ControlsView.Visibility == ViewStates.Visible && ControlsView.Alpha == 1 )
            {
                ShowControls();
            }
        }

        /// <summary>
        /// Initializes the objects required for this class to work. This will
        /// be called serveral times, so it should handle multiple calls efficiently.
        /// </summary>
        protected override void InitObjects()
        {
            base.InitObjects();

            // The gesture detector is created only once, because this method runs several times
            // and extra handlers would toggle the controls more than once per tap.
            if ( _gestureDetector == null )
            {
                _gestureDetector = new GestureDetector( Context, new GestureDetector.SimpleOnGestureListener() );

                _gestureDetector.DoubleTap += ( s, e ) =>
                {
                    SetFullscreen( !IsFullscreen );
                };

                _gestureDetector.SingleTapConfirmed += ( s, e ) =>
                {
                    ToggleControls();
                };
            }

            SetOnTouchListener( this );

            UpdateChildViewOrder();
        }

        /// <summary>
        /// Releases the internal resource and does any special cleanup required.
        /// </summary>
        protected override void Release()
        {
            base.Release();

            // Release our object references
            SetOnTouchListener( null );
        }

        /// <summary>
        /// Releases the objects that are created and managed by this class.
        /// </summary>
        protected override void ReleaseObjects()
        {
            base.ReleaseObjects();

            // Any cast session held by this player is released together with the player's objects.
            SessionManagerListener.Instance.ReleaseSession( this );
        }

        public override void OnCompletion( Android.Media.MediaPlayer mp )
        {
            base.OnCompletion( mp );

            // Stop the timer when the video is finished so we don't waste
            // resources waiting for an exit.
            StopCounter();

            // After an error the final position is not reported, so listeners do not read a
            // failure as the end of the video.
            if ( CurrentState != IxroVo.UI.Views.RockMediaPlayer.PlayerState.Error )
            {
                // Indicate that the video completed.
                UpdateCounter();
            }
        }

        public override bool OnError( Android.Media.MediaPlayer mp, Android.Media.MediaError what, int extra )
        {
            bool result = base.OnError( mp, what, extra );

            // Stop the timer as we are no longer running, it is responsible
            // for restarting itself if we are still running.
            StopCounter();

            return result;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Manually kill the timer, it does not know we have been detached.
            if ( IsFinalState )
            {
                StopCounter();
            }
        }

        protected override void TryToPrepare()
        {
            base.TryToPrepare();

            // Show the controls as we are now visible and prepared.
            if ( ControlsView != null )
            {
                // Only the visibility is set here; the alpha can still be 0 from an earlier
                // fade-out.
                ControlsView.Visibility = ViewStates.Visible;
            }
        }

        public override void Start()
        {
            if ( !IsPlaying )
            {
                // The flag is true only while a session is being requested, so a cast session that
                // starts during RequestSession begins playing immediately.
                _castAutoplay = true;

                // Attempt to get a casting session. If that doesn't work just play locally.
                if ( SessionManagerListener.Instance.RequestSession( this ) )
                {
                    SessionManagerListener.Instance.Play();
                    // The cast device is playing, so the state is set by hand because the local
                    // player was never started.
                    CurrentState = RockMediaPlayer.PlayerState.Playing;
                }
                else
                {
                    base.Start();
                }

                _castAutoplay = false;

                // The counter also runs while casting, but UpdateCounter ignores local positions
                // in that case.
                StartCounter();
            }

            // Restart the timer to auto-hide the controls.
            AutoHideControls();
        }

        public override void Pause()
        {
            if ( IsPlaying )
            {
                if ( IsCasting )
                {
                    SessionManagerListener.Instance.Pause();
                    CurrentState = RockMediaPlayer.PlayerState.Paused;
                }
                else
                {
                    // The counter is stopped only for local playback; while casting, progress
                    // arrives through CastSessionProgress instead.
                    StopCounter();
                    base.Pause();
                }
            }
        }

        public override bool DispatchTouchEvent( MotionEvent e )
        {
            // Any touch on the player or its children restarts the auto-hide delay of 2500 ms.
            AutoHideControls();

            return base.DispatchTouchEvent( e );
        }

        public bool OnTouch( View v, MotionEvent e )
        {
            if ( _gestureDetector.OnTouchEvent( e ) )
            {
                return true;
            }

            return false;
        }

        public void OnProgressChanged( SeekBar seekBar, int progress, bool fromUser )
        {
        }

        public void OnStartTrackingTouch( SeekBar seekBar )
        {
            // The counter is paused while the user drags the seek bar, so position updates do not
            // move the thumb under their finger.
            StopCounter();
            CancelAutoHideControls();
        }

        public void OnStopTrackingTouch( SeekBar seekBar )
        {
            if ( IsCasting )
            {
                // The seek bar's progress is taken as a position in the same units as
                // CurrentPosition.
                SessionManagerListener.Instance.SeekTo( seekBar.Progress );
            }
            else
            {
                SeekTo( seekBar.Progress );
            }

            if ( IsPlaying )
            {
                StartCounter();
            }

            AutoHideControls();
        }

        public void CastSessionStarted()
        {
            IsCasting = true;

            if ( CurrentState == RockMediaPlayer.PlayerState.Playing )
            {
                // Local playback is paused so audio does not play on both the phone and the cast
                // device.
                MediaPlayer.Pause();
            }

            // Casting starts playing if the user had just pressed play or the video was already
            // playing; otherwise it loads paused at the current position.
            SessionManagerListener.Instance.SetupCast( VideoUri.ToString(), CurrentPosition, 0, _castAutoplay || CurrentState == RockMediaPlayer.PlayerState.Playing );

            ShowControls();

            var container = new RelativeLayout( Context );
            container.SetBackgroundColor( Color.Black );

            var lp = new RelativeLayout.LayoutParams( LayoutParams.MatchParent, LayoutParams.MatchParent );

            _castView = container;
            AddView( _castView, lp );
            // The black cast screen covers the video, and the view order is reset afterwards so
            // the controls stay above it.
            UpdateChildViewOrder();

            var castImage = new ImageView( Context );
            castImage.SetBackgroundResource( Resource.Drawable.ic_cast );

            // The cast icon is 72 dp square, converted to pixels for the device's density.
            lp = new RelativeLayout.LayoutParams( ( int ) Context.ToPixels( 72 ), ( int ) Context.ToPixels( 72 ) );
            lp.AddRule( LayoutRules.CenterInParent );
            container.AddView( castImage, lp );
        }

        public void CastSessionEnded()
        {
            IsCasting = false;

            if ( _castView != null )
            {
                RemoveView( _castView );
                _castView = null;
            }

            // Local playback resumes from the last cast position, and plays again only if the
            // state was Playing.
            SeekTo( CurrentPosition, CurrentState == RockMediaPlayer.PlayerState.Playing );
        }

        public void CastSessionAborted()
        {
            IsCasting = false;

            if ( _castView != null )
            {
                RemoveView( _castView );
                _castView = null;
            }

            // On an abort the player is always left paused at the last known position.
            CurrentState = RockMediaPlayer.PlayerState.Paused;
            SeekTo( CurrentPosition, false );
        }

        public void CastSessionProgress( int progress, int duration )
        {
            CurrentPosition = progress;

            PositionChanged?.Invoke( this, EventArgs.Empty );
        }

        public void CastSessionPlaybackFinished()
        {
            CurrentState = RockMediaPlayer.PlayerState.Completed;
        }
    }
}
