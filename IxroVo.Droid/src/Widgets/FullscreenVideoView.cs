/*
 * Plays a video from a URI inside a relative layout. Frames are drawn to a TextureView, and a
 * centred progress spinner shows while the video prepares or seeks. The view can also move itself
 * into the activity's root layout to play full screen. Preparation finishes only once the media
 * player has reported prepared and the texture surface exists; whichever comes second calls
 * TryToPrepare, which sizes the video, sets HasVideo and raises Prepared. CurrentState tracks the
 * player's lifecycle, and Start, Pause and SetVideoUri throw when it does not allow the call.
 * Attaching to a window builds the player and views and reloads VideoUri, and detaching releases
 * them unless the full screen move caused the detach.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using System;
using System.Linq;

using static IxroVo.UI.Views.RockMediaPlayer;

using Uri = Android.Net.Uri;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Implements the MediaPlayer and TextureView callbacks itself, so this one instance is
    /// registered as the listener on both. While full screen it is also registered as the
    /// activity's back button handler.
    /// </summary>
    public class FullscreenVideoView : RelativeLayout,
        MediaPlayer.IOnPreparedListener,
        MediaPlayer.IOnErrorListener,
        MediaPlayer.IOnSeekCompleteListener,
        MediaPlayer.IOnCompletionListener,
        MediaPlayer.IOnVideoSizeChangedListener,
        TextureView.ISurfaceTextureListener,
        IOnBackPressed
    {
        /// <summary>
        /// Native video size in pixels. -1 means not yet known, and Resize does nothing until
        /// TryToPrepare or OnVideoSizeChanged sets both values.
        /// </summary>
        int _movieWidth = -1;
        int _movieHeight = -1;

        /// <summary>
        /// Set just before SetFullscreen removes the view from its parent. The detach this causes
        /// then keeps the player instead of releasing it.
        /// </summary>
        bool _detachedByFullscreen = false;

        /// <summary>
        /// The two readiness flags that gate TryToPrepare: the player has prepared, and a surface
        /// is available. Both must be true, and they can become true in either order.
        /// </summary>
        bool _videoIsReady = false;
        bool _textureIsReady = false;
        /// <summary>
        /// True from the first SeekTo until OnSeekComplete. Repeated seeks in between keep the
        /// state the first seek stored in _lastState.
        /// </summary>
        bool _isSeeking = false;

        /// <summary>
        /// Captured when entering full screen. The visibility flags are written back to the window
        /// when leaving.
        /// </summary>
        Color _fullscreenOriginalStatusBarColor;
        int _fullscreenOriginalSystemUiVisibility;
        /// <summary>
        /// Elevation before entering full screen. The view is raised by one while it sits in the
        /// root layout, and this value is restored on exit.
        /// </summary>
        float _fullscreenElevation;

        TextureView _textureView = null;
        View _progressView = null;
        /// <summary>
        /// Where the view sat before going full screen, so that leaving full screen can return it
        /// with the same layout parameters.
        /// </summary>
        ViewGroup _originalParentView = null;
        ViewGroup.LayoutParams _originalLayoutParams = null;

        /// <summary>
        /// State to resume once a seek completes; null until a seek has recorded one.
        /// </summary>
        PlayerState? _lastState = null;
        PlayerState _currentState;

        public event EventHandler Prepared;
        public event EventHandler StateChanged;
        public event EventHandler VideoSizeChanged;
        public event EventHandler FullScreenChanged;

        public Uri VideoUri { get; private set; }
        /// <summary>
        /// SetFullscreen seeks back to this position after the move when playback was not running.
        /// The setter is protected.
        /// </summary>
        public int CurrentPosition { get; protected set; }
        /// <summary>
        /// These player-backed values are null whenever the player has been released.
        /// </summary>
        public int? Duration => MediaPlayer?.Duration;

        /// <summary>
        /// Null until first determined. After that the value is kept, because TryToPrepare fills it
        /// only while it is null.
        /// </summary>
        public bool? HasVideo { get; private set; }
        public int? VideoWidth => MediaPlayer?.VideoWidth;
        public int? VideoHeight => MediaPlayer?.VideoHeight;

        public virtual bool IsPlaying => MediaPlayer?.IsPlaying ?? false;
        public bool ShouldAutoplay { get; set; }

        protected MediaPlayer MediaPlayer { get; private set; }
        /// <summary>
        /// Every assignment raises StateChanged, even when the new value equals the old one.
        /// </summary>
        public PlayerState CurrentState
        {
            get => _currentState;
            set
            {
                _currentState = value;

                StateChanged?.Invoke( this, EventArgs.Empty );
            }
        }
        public bool IsFullscreen { get; private set; }
        /// <summary>
        /// True after Release, and false again after InitObjects.
        /// </summary>
        public bool IsFinalState { get; private set; }

        /// <summary>
        /// When true, SetFullscreen neither resumes playback nor re-seeks after the move.
        /// </summary>
        protected bool IsCasting { get; set; }

        /// <summary>
        /// Tint for the progress spinner. It is read only when InitObjects first creates the
        /// spinner.
        /// </summary>
        public Color ActivityColor { get; set; } = new Color( 238, 119, 37 );

        #region Constructor

        public FullscreenVideoView( Context context ) : base( context )
        {
            Init();
        }

        public FullscreenVideoView( Context context, IAttributeSet attrs ) : base( context, attrs )
        {
            Init();
        }

        public FullscreenVideoView( Context context, IAttributeSet attrs, int defStyleAttr ) : base( context, attrs, defStyleAttr )
        {
            Init();
        }

        /// <summary>
        /// Only sets the background here. The player and child views are created later, when the
        /// view is attached to a window. The designer preview skips even this.
        /// </summary>
        void Init()
        {
            if ( IsInEditMode )
                return;

            SetBackgroundColor( Color.Black );
        }
        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// Creates the player with its listeners, the texture view and the spinner, each only if it
        /// is missing. Then it adds both children and sets the state to Idle. The texture view is
        /// recreated after every ReleaseObjects, but the spinner object is kept and re-added.
        /// </summary>
        protected virtual void InitObjects()
        {
            IsFinalState = false;

            if ( MediaPlayer == null )
            {
                MediaPlayer = new MediaPlayer();
                MediaPlayer.SetOnErrorListener( this );
                MediaPlayer.SetOnPreparedListener( this );
                MediaPlayer.SetOnCompletionListener( this );
                MediaPlayer.SetOnSeekCompleteListener( this );
                MediaPlayer.SetOnVideoSizeChangedListener( this );

                MediaPlayer.SetAudioAttributes( new AudioAttributes.Builder().SetContentType( AudioContentType.Movie ).Build() );
            }

            if ( _textureView == null )
            {
                RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams( LayoutParams.MatchParent, LayoutParams.MatchParent );
                // Fills the layout at first. Resize later replaces the width and height with the
                // aspect-fitted size.
                layoutParams.AddRule( LayoutRules.CenterInParent );

                _textureView = new TextureView( Context )
                {
                    SurfaceTextureListener = this,
                    LayoutParameters = layoutParams
                };
            }

            if ( _progressView == null )
            {
                RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams( LayoutParams.WrapContent, LayoutParams.WrapContent );
                layoutParams.AddRule( LayoutRules.CenterInParent );

                var progressBar = new ProgressBar( Context )
                {
                    LayoutParameters = layoutParams
                };

                progressBar.IndeterminateTintList = ColorStateList.ValueOf( ActivityColor );

                _progressView = progressBar;
            }

            AddView( _textureView );
            AddView( _progressView );

            // The spinner starts hidden; Prepare shows it.
            StopLoading();

            CurrentState = PlayerState.Idle;
        }

        /// <summary>
        /// Tears down the surface and child views first. It then detaches every listener before
        /// releasing the player, so no callback reaches this instance afterwards.
        /// </summary>
        protected virtual void Release()
        {
            ReleaseObjects();

            if ( MediaPlayer != null )
            {
                MediaPlayer.SetOnBufferingUpdateListener( null );
                MediaPlayer.SetOnPreparedListener( null );
                MediaPlayer.SetOnErrorListener( null );
                MediaPlayer.SetOnSeekCompleteListener( null );
                MediaPlayer.SetOnCompletionListener( null );
                MediaPlayer.SetOnInfoListener( null );
                MediaPlayer.SetOnVideoSizeChangedListener( null );
                MediaPlayer.Release();
                // Nulling the field lets the next attach to a window build a fresh player.
                MediaPlayer = null;
            }

            IsFinalState = true;
        }

        /// <summary>
        /// The surface is detached before Reset returns the player to its idle state. Clearing the
        /// readiness flags and the size forces a fresh prepare and resize on the next load.
        /// </summary>
        protected virtual void ReleaseObjects()
        {
            if ( MediaPlayer != null )
            {
                MediaPlayer.SetSurface( null );
                MediaPlayer.Reset();
            }

            _videoIsReady = false;
            _textureIsReady = false;
            _movieHeight = -1;
            _movieWidth = -1;

            if ( _textureView != null )
            {
                // The listener is detached before removal so callbacks from the discarded texture
                // view no longer reach this instance.
                _textureView.SurfaceTextureListener = null;
                RemoveView( _textureView );
                _textureView = null;
            }

            if ( _progressView != null )
            {
                RemoveView( _progressView );
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Consumes every touch so that touches do not fall through to views behind the player.
        /// </summary>
        public override bool OnTouchEvent( MotionEvent e )
        {
            return true;
        }

        protected override void OnSizeChanged( int w, int h, int oldw, int oldh )
        {
            base.OnSizeChanged( w, h, oldw, oldh );

            Resize();
        }

        /// <summary>
        /// A detach caused by SetFullscreen's own RemoveView keeps the player; any other detach
        /// releases it. The flag is cleared afterwards, so only one detach is ever skipped.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if ( !_detachedByFullscreen )
                Release();

            _detachedByFullscreen = false;
        }

        /// <summary>
        /// Player is null here only after a release, for example when the view is detached and
        /// attached again. In that case everything is rebuilt and the last URI is reloaded, and an
        /// IOException from SetDataSource is printed and swallowed.
        /// </summary>
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if ( MediaPlayer == null )
            {
                InitObjects();

                try
                {
                    if ( VideoUri != null )
                        SetVideoUri( VideoUri );
                }
                catch ( Java.IO.IOException e )
                {
                    e.PrintStackTrace();
                }
            }
        }

        /// <summary>
        /// PrepareAsync returns at once. OnPrepared arrives later and sets _videoIsReady.
        /// </summary>
        private void Prepare()
        {
            StartLoading();

            CurrentState = PlayerState.Preparing;
            MediaPlayer.PrepareAsync();
        }

        /// <summary>
        /// Completes preparation once both flags are true. Example: OnPrepared sets _videoIsReady
        /// while no surface exists, so nothing happens. When OnSurfaceTextureAvailable later sets
        /// _textureIsReady, it calls here and preparation completes.
        /// </summary>
        protected virtual void TryToPrepare()
        {
            if ( _textureIsReady && _videoIsReady )
            {
                // A width or height of 0 means the size is not known yet. The size can still
                // arrive later through OnVideoSizeChanged.
                if ( MediaPlayer != null && MediaPlayer.VideoWidth != 0 && MediaPlayer.VideoHeight != 0 )
                {
                    _movieWidth = MediaPlayer.VideoWidth;
                    _movieHeight = MediaPlayer.VideoHeight;
                }

                Resize();

                StopLoading();

                MediaPlayer.TrackInfo[] trackInfos = MediaPlayer.GetTrackInfo();

                // With no track info at all, the stream is assumed to have video. Otherwise it has
                // video only if some track is a video track; for example, a single audio track
                // gives false and hides the texture.
                HasVideo = HasVideo ?? ( trackInfos.Length == 0 ||
                        trackInfos.Any( trackInfo => trackInfo.TrackType == MediaTrackType.Video ) );

                _textureView.Visibility = HasVideo.Value ? ViewStates.Visible : ViewStates.Invisible;

                // Prepared is raised before the state changes, so handlers still see Preparing.
                Prepared?.Invoke( this, EventArgs.Empty );
                CurrentState = PlayerState.Prepared;

                if ( ShouldAutoplay )
                    Start();
            }
        }

        private void StartLoading()
        {
            if ( _progressView != null )
            {
                _progressView.Visibility = ViewStates.Visible;
            }
        }

        private void StopLoading()
        {
            if ( _progressView != null )
            {
                _progressView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Moves this view between its original parent and the activity's root layout. A running
        /// playback is paused first, and after the move a posted callback either restarts it or
        /// seeks to CurrentPosition, unless casting. Throws if the player is released. Does nothing
        /// if the view is already in the requested mode. In the Error state, entering full screen
        /// is refused but leaving is allowed.
        /// </summary>
        public virtual void SetFullscreen( bool fullscreen )
        {
            var act = Xamarin.Essentials.Platform.CurrentActivity as MainActivity;

            if ( MediaPlayer == null )
                throw new Java.Lang.RuntimeException( "Media Player is not initialized." );

            if ( IsFullscreen == fullscreen )
                return;

            if ( CurrentState == PlayerState.Error )
            {
                if ( fullscreen )
                    return;
            }

            IsFullscreen = fullscreen;

            // Captured before pausing so the posted callback knows whether to restart playback.
            var wasPlaying = MediaPlayer.IsPlaying;

            if ( wasPlaying )
                Pause();

            if ( IsFullscreen )
            {
                if ( act != null )
                {
                    // Captured only when the activity is available.
                    _fullscreenOriginalStatusBarColor = new Color( act.Window.StatusBarColor );
                    _fullscreenOriginalSystemUiVisibility = ( int ) act.Window.DecorView.SystemUiVisibility;

                    // Immersive sticky flags hide the status and navigation bars; a swipe shows
                    // them only temporarily.
                    act.Window.DecorView.SystemUiVisibility = ( StatusBarVisibility ) ( SystemUiFlags.LowProfile
                        | SystemUiFlags.HideNavigation
                        | SystemUiFlags.Fullscreen
                        | SystemUiFlags.LayoutStable
                        | SystemUiFlags.LayoutHideNavigation
                        | SystemUiFlags.LayoutFullscreen
                        | SystemUiFlags.Immersive
                        | SystemUiFlags.ImmersiveSticky );

                    // Unspecified lets the system choose the orientation while full screen;
                    // ResetOrientation is called on exit.
                    act.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
                }

                var rootLayout = act.RootLayout;

                // The flag is set before RemoveView so that the detach it triggers does not
                // release the player.
                if ( Parent is ViewGroup parent )
                {
                    _originalParentView = parent;
                    _originalLayoutParams = LayoutParameters;
                    _detachedByFullscreen = true;
                    parent.RemoveView( this );
                }

                if ( rootLayout != null )
                {
                    rootLayout.AddView( this );

                    _fullscreenElevation = Elevation;
                    Elevation = Elevation + 1;
                }

                // While registered, OnBackPressed turns back presses into leaving full screen.
                act.AddBackButtonHandler( this );
            }
            else
            {
                act.RemoveBackButtonHandler( this );

                if ( act != null )
                {
                    act.Window.DecorView.SystemUiVisibility = ( StatusBarVisibility ) _fullscreenOriginalSystemUiVisibility;
                    act.ResetOrientation();
                }

                Elevation = _fullscreenElevation;

                // On exit the view is removed from the root layout. It goes back into its original
                // parent only if that parent still has a parent of its own. Otherwise the flag
                // stays false, so the detach releases the player.
                if ( Parent is ViewGroup parent )
                {
                    var parentAddAfter = false;

                    if ( _originalParentView != null && _originalParentView.Parent != null )
                    {
                        parentAddAfter = true;
                    }

                    _detachedByFullscreen = parentAddAfter;
                    parent.RemoveView( this );

                    if ( parentAddAfter )
                    {
                        _originalParentView.AddView( this );
                        // Set after AddView so the view regains its original layout parameters in
                        // that parent.
                        LayoutParameters = _originalLayoutParams;
                    }
                }
            }

            // Resize posts its work, so it measures the new parent after layout.
            Resize();

            FullScreenChanged?.Invoke( this, EventArgs.Empty );

            if ( !IsCasting )
            {
                Handler handler = new Handler( Looper.MainLooper );
                // Posted so playback resumes after the re-parenting layout has run.
                handler.Post( () =>
                {
                    if ( MediaPlayer != null )
                    {
                        if ( wasPlaying )
                            Start();

                        else
                            SeekTo( CurrentPosition );
                    }
                } );
            }
        }

        /// <summary>
        /// Fits the video inside the parent at its aspect ratio and centres it, leaving bars at the
        /// sides or at the top and bottom. Does nothing until the movie size and the texture view
        /// both exist.
        /// </summary>
        private void Resize()
        {
            if ( _movieWidth == -1 ||
                _movieHeight == -1 ||
                _textureView == null )
                return;

            Handler handler = new Handler( Looper.MainLooper );

            // this is so it can post after the current layout process happens so we can get the correct
            // width and height when resizing after returning to full screen
            handler.Post( () =>
            {
                if ( Parent is View parent )
                {
                    // Holds width divided by height. Example: a 1920x1080 video gives 1.78. In a
                    // 1080x1920 portrait parent (ratio 0.5625) the video is wider than the parent,
                    // so the width becomes 1080 and the height 1080/1.78 = 607.
                    var inverseVideoRatio = ( float ) _movieWidth / _movieHeight;

                    var parentWidth = parent.Width;
                    var parentHeight = parent.Height;
                    var parentRatio = ( float ) parentWidth / parentHeight;

                    int newWidth;
                    int newHeight;

                    if ( inverseVideoRatio > parentRatio )
                    {
                        newWidth = parentWidth;
                        newHeight = ( int ) ( parentWidth / inverseVideoRatio );
                    }
                    else
                    {
                        newWidth = ( int ) ( inverseVideoRatio * parentHeight );
                        newHeight = parentHeight;
                    }

                    if ( _textureView != null )
                    {
                        RelativeLayout.LayoutParams layoutParams = ( RelativeLayout.LayoutParams ) _textureView.LayoutParameters;
                        layoutParams.AddRule( LayoutRules.CenterInParent );
                        layoutParams.Width = newWidth;
                        layoutParams.Height = newHeight;

                        _textureView.LayoutParameters = layoutParams;
                        // The texture stays invisible while HasVideo is false or still unknown.
                        _textureView.Visibility = HasVideo.GetValueOrDefault() ? ViewStates.Visible : ViewStates.Invisible;
                    }
                }
            } );
        }

        #endregion

        #region Action Methods

        /// <summary>
        /// Stores the URI even when there is no player, so OnAttachedToWindow can load it later.
        /// With a player present, the state must be Idle; the method then sets the data source and
        /// starts asynchronous preparation.
        /// </summary>
        public void SetVideoUri( Uri uri )
        {
            VideoUri = uri;

            if ( MediaPlayer != null )
            {
                if ( CurrentState != PlayerState.Idle )
                    throw new Java.Lang.IllegalStateException( String.Format( "{0} Invalid State: {1}", nameof( FullscreenVideoView ), CurrentState ) );

                MediaPlayer.SetDataSource( Context, uri );
                CurrentState = PlayerState.Initialized;
                Prepare();
            }
        }

        /// <summary>
        /// Allowed from Paused, Prepared, Playing, Completed and Error. Returns early if the player
        /// is already playing, and throws in any other state or when there is no player.
        /// </summary>
        public virtual void Start()
        {
            if ( MediaPlayer != null )
            {
                if ( MediaPlayer.IsPlaying )
                    return;

                if ( CurrentState != PlayerState.Paused &&
                    CurrentState != PlayerState.Prepared &&
                    CurrentState != PlayerState.Playing &&
                    CurrentState != PlayerState.Completed &&
                    CurrentState != PlayerState.Error )
                {
                    throw new Java.Lang.RuntimeException( "Invalid player state." );
                }

                CurrentState = PlayerState.Playing;
                MediaPlayer.SetOnCompletionListener( this );
                MediaPlayer.Start();
            }
            else
                throw new Java.Lang.RuntimeException( "Media Player is not initialized." );
        }

        /// <summary>
        /// Valid only while Playing. A repeated pause is ignored, and any other state throws.
        /// </summary>
        public virtual void Pause()
        {
            if ( MediaPlayer != null )
            {
                if ( CurrentState == PlayerState.Paused )
                    return;

                if ( CurrentState != PlayerState.Playing )
                    throw new Java.Lang.RuntimeException( "Invalid player state." );

                CurrentState = PlayerState.Paused;
                MediaPlayer.Pause();
            }
            else
                throw new Java.Lang.RuntimeException( "Media Player is not initialized." );
        }

        public void SeekTo( int millisecond )
        {
            SeekTo( millisecond, false );
        }

        /// <summary>
        /// Seeks only when the target is earlier than the duration; targets at or past the duration
        /// are ignored. The first seek of a run stores the state to resume (Playing when forcePlay
        /// is set). It also pauses a running player and shows the spinner until OnSeekComplete.
        /// Example: a seek while playing stores Playing and pauses, and OnSeekComplete then calls
        /// Start.
        /// </summary>
        protected void SeekTo( int millisecond, bool forcePlay )
        {
            if ( MediaPlayer != null )
            {
                var duration = MediaPlayer.Duration;

                if ( duration > -1 && millisecond < MediaPlayer.Duration )
                {
                    if ( !_isSeeking )
                    {
                        _lastState = forcePlay ? PlayerState.Playing : CurrentState;
                        _isSeeking = true;
                    }

                    if ( IsPlaying )
                        Pause();

                    MediaPlayer.SeekTo( millisecond );
                    StartLoading();
                }
            }
            else
                throw new Java.Lang.RuntimeException( "Media Player is not initialized." );
        }
        #endregion

        #region Instance Methods

        #region MediaPlayer Methods

        #region Surface Listener

        /// <summary>
        /// Each new surface is handed to the player. TryToPrepare is called only when the readiness
        /// flag changes from false to true.
        /// </summary>
        public void OnSurfaceTextureAvailable( Android.Graphics.SurfaceTexture surfaceTexture, int width, int height )
        {
            var surface = new Surface( surfaceTexture );

            if ( MediaPlayer != null )
            {
                MediaPlayer.SetSurface( surface );

                if ( !_textureIsReady )
                {
                    _textureIsReady = true;
                    TryToPrepare();
                }
            }
        }

        public void OnSurfaceTextureSizeChanged( Android.Graphics.SurfaceTexture surface, int width, int height )
        {
            Resize();
        }

        public void OnSurfaceTextureUpdated( Android.Graphics.SurfaceTexture surface )
        {

        }

        /// <summary>
        /// Pauses the underlying player directly, without changing CurrentState. Clearing the flag
        /// makes the next surface go through TryToPrepare again, and returning true lets the
        /// texture be released.
        /// </summary>
        public bool OnSurfaceTextureDestroyed( Android.Graphics.SurfaceTexture surface )
        {
            if ( MediaPlayer != null && MediaPlayer.IsPlaying )
                MediaPlayer.Pause();

            _textureIsReady = false;

            return true;
        }
        #endregion
        #region Media Listener

        public void OnPrepared( MediaPlayer mp )
        {
            _videoIsReady = true;
            TryToPrepare();
        }

        /// <summary>
        /// Hides the spinner and ends the seek run, then restores the state the first SeekTo
        /// stored. Playing restarts playback, and Completed is set again. Prepared is restored only
        /// if the player was not started or paused in the meantime. Any other stored state leaves
        /// CurrentState as it is.
        /// </summary>
        public void OnSeekComplete( MediaPlayer mp )
        {
            StopLoading();

            _isSeeking = false;

            if ( _lastState != null )
            {
                switch ( _lastState )
                {
                    case PlayerState.Playing:
                        Start();
                        break;

                    case PlayerState.Completed:
                        CurrentState = PlayerState.Completed;
                        break;

                    case PlayerState.Prepared:
                        {
                            if ( CurrentState != PlayerState.Paused
                                && CurrentState != PlayerState.Playing )
                            {
                                CurrentState = PlayerState.Prepared;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Ignored in the Error state. A looping player is restarted instead of being marked
        /// Completed.
        /// </summary>
        public virtual void OnCompletion( MediaPlayer mp )
        {
            if ( MediaPlayer != null
                && CurrentState != PlayerState.Error )
            {
                if ( !MediaPlayer.Looping )
                    CurrentState = PlayerState.Completed;
                else
                    Start();
            }
        }

        /// <summary>
        /// Returning false makes MediaPlayer call OnCompletion as well, and that call then sees the
        /// Error state and does nothing.
        /// </summary>
        public virtual bool OnError( MediaPlayer mp, [GeneratedEnum] MediaError what, int extra )
        {
            CurrentState = PlayerState.Error;
            return false;
        }
        #endregion

        /// <summary>
        /// Only the first non-zero size is taken, and it also marks the stream as having video.
        /// Later changes only raise VideoSizeChanged.
        /// </summary>
        public void OnVideoSizeChanged( MediaPlayer mp, int width, int height )
        {
            if ( _movieWidth == -1 && _movieHeight == -1 &&
                width != 0 && height != 0 )
            {
                _movieWidth = width;
                _movieHeight = height;
                HasVideo = true;
                Resize();
            }

            VideoSizeChanged?.Invoke( this, EventArgs.Empty );
        }
        #endregion

        /// <summary>
        /// Consumes the back press only while full screen, and uses it to leave full screen.
        /// </summary>
        public bool OnBackPressed()
        {
            if ( IsFullscreen )
            {
                SetFullscreen( false );
                return true;
            }

            return false;
        }

        #endregion
    }
}
