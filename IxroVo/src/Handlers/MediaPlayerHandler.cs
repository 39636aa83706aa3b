/*
 * Connects a custom media control to an ExoPlayer-based Android view and adds fullscreen,
 * thumbnail, overlay/controls content and Cast on top of the base media element handler. The
 * nested manager builds the player view, attaches one listener and decides whether the local
 * player or a Cast player drives that view, carrying position and play state across each switch.
 * The handler wires the fullscreen button, state changes and Cast availability to the manager and
 * moves the native view between its original parent and a fullscreen host. The nested element
 * hosts the player view and a removable thumbnail. A shared flag stops the detach handler from
 * disposing the player while fullscreen moves the view.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Cast.Framework;
using Android.Transitions;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Exoplayer2;
using Com.Google.Android.Exoplayer2.Ext.Cast;
using Com.Google.Android.Exoplayer2.UI;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Handlers;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using IxroVo.Cms;
using IxroVo.Droid;
using IxroVo.Platforms.Android.Media.ExoPlayer;
using _Microsoft.Android.Resource.Designer;

namespace IxroVo.Handlers
{
    public class MediaPlayerHandler : MediaElementHandler
    {
        /// <summary>
        /// Values saved by ShowFullScreen and restored by ExitFullScreen: the window's system UI
        /// flags, the parent and layout params the view had before it moved, and its elevation
        /// before the fullscreen bump.
        /// </summary>
        private int _fullscreenOriginalSystemUiVisibility;
        private ViewGroup _originalParentView;
        private ViewGroup.LayoutParams _originalLayoutParams;
        private float _fullscreenElevation;
        /// <summary>
        /// True only while PlatformMapFullScreen runs, so the detach handler can tell a fullscreen
        /// reparent apart from a real removal.
        /// </summary>
        private bool _updatingFullScreen;
        private bool _isFullScreen;
        /// <summary>
        /// Set by the player's own fullscreen button just before it changes IsFullScreen, so
        /// PlatformMapFullScreen does not simulate a second click.
        /// </summary>
        private bool _fullScreenRequestCameFromBtn;
        private Android.Views.View _castButton;

        /// <summary>
        /// Null when the base manager is not a RockMediaManager; CreatePlatformView relies on that
        /// to know it must create one.
        /// </summary>
        protected RockMediaManager MediaManager => mediaManager as RockMediaManager;

        protected override void ConnectHandler(MauiMediaElement platformView)
        {
            base.VirtualView.StateChanged += VirtualView_StateChanged;
            base.VirtualView.PropertyChanged += VirtualView_PropertyChanged;
            // Removing the view from its parent during fullscreen also fires this event, so
            // disposal and disconnect happen only when no fullscreen update is in progress.
            base.PlatformView.ViewDetachedFromWindow += delegate(object s, Android.Views.View.ViewDetachedFromWindowEventArgs e)
            {
                if (!_updatingFullScreen)
                {
                    MediaPlayer.Dispose();
                    DisconnectHandler(platformView);
                }
            };
            // Runs before Cast is set up, so CastPlayer is still null and the local player is
            // bound to the view.
            MediaManager.UpdatePlayerView(MediaPlayer.IsCastEnabled);
            if (MediaPlayer.IsCastEnabled && CastContext.SharedInstance != null)
            {
                // With devices already known, Cast starts now; otherwise it waits for the state
                // event, which DisconnectHandler unsubscribes.
                if (CastContext.SharedInstance.CastState != CastStates.NoDevicesAvailable)
                {
                    InitializeCast();
                }
                else
                {
                    CastContext.SharedInstance.CastStateEvent += SharedInstance_CastStateEvent;
                }
            }
            string source = MediaPlayer.GetSource();
            if (source.IsNotNullOrWhiteSpace())
            {
                UpdateMetadata(source);
            }
            base.ConnectHandler(platformView);
        }

        private void VirtualView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Source")
            {
                UpdateMetadata(MediaPlayer.GetSource());
            }
        }

        private void UpdateMetadata(string source)
        {
            // Metadata is read on the main thread because it comes from the ExoPlayer instance.
            MainThread.InvokeOnMainThreadAsync(async () => await GetMetadataAsync(source));
        }

        private Task GetMetadataAsync(string source)
        {
            try
            {
                var player = MediaManager.GetExoPlayer();
                var metadata = player?.MediaMetadata;
            }
            catch
            {
            }
            return Task.CompletedTask;
        }

        protected override void DisconnectHandler(MauiMediaElement platformView)
        {
            // Detaches the Cast state handler so the shared Cast context no longer calls back into
            // this handler.
            if (CastContext.SharedInstance != null)
            {
                CastContext.SharedInstance.CastStateEvent -= SharedInstance_CastStateEvent;
            }
            base.DisconnectHandler(platformView);
        }

        protected override MauiMediaElement CreatePlatformView()
        {
            if (MediaManager == null)
            {
                // The manager is created only once per handler; it throws
                // InvalidOperationException when there is no MAUI context or no dispatcher for the
                // current thread.
                mediaManager = new RockMediaManager(base.MauiContext ?? throw new InvalidOperationException("MauiContext cannot be null"), base.VirtualView, Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread() ?? throw new InvalidOperationException("IDispatcher cannot be null"));
                // Forwards the manager's end-of-playback signal, raised from its listener, to the
                // control.
                MediaManager.PlaybackCompleted = MediaPlayer.OnPlaybackCompleted;
            }
            var mediaView = MediaManager.CreatePlatformView();

            // The button sets IsFullScreen on the control, which goes through the mapper into
            // PlatformMapFullScreen; the flag marks that the button already acted.
            mediaView.Item2.FullscreenButtonClick += (s, e) =>
            {
                _fullScreenRequestCameFromBtn = true;
                MediaPlayer.IsFullScreen = e.IsFullScreen;
            };
            return new RockMediaElement(base.Context, mediaView.Item2, MediaPlayer);
        }

        private void VirtualView_StateChanged(object sender, MediaStateChangedEventArgs e)
        {
            // Controls stay hidden while the source opens or buffers and come back, with the
            // thumbnail removed, once playback starts.
            if (e.NewState == MediaElementState.Buffering || e.NewState == MediaElementState.Opening)
            {
                MediaPlayer.ShouldShowPlaybackControls = false;
            }
            if (e.NewState == MediaElementState.Playing)
            {
                (base.PlatformView as RockMediaElement).HideThumbnail();
                MediaPlayer.ShouldShowPlaybackControls = true;
            }
        }

        private void SharedInstance_CastStateEvent(object sender, CastStateEventArgs e)
        {
            // Any state other than no devices available starts Cast setup; InitializeCast ignores
            // repeat calls after the first.
            if (e.NewState != (int)CastStates.NoDevicesAvailable)
            {
                InitializeCast();
            }
        }

        private void PlatformMapTitle(string title)
        {
        }

        private void PlatformMapSubtitle(string subtitle)
        {
        }

        private void PlatformMapBackgroundColor(Color bgColor)
        {
            // Falls back to black when no color is given or the control's background color is
            // still its default.
            if (bgColor == null || base.VirtualView.BackgroundColor.IsDefault())
            {
                MediaManager.GetPlayerView().SetBackgroundColor(Colors.Black.ToPlatform());
                return;
            }
            MediaManager.GetPlayerView().SetBackgroundColor(bgColor.ToPlatform());
        }

        private void PlatformMapThumbnailPosition(double? thumbnailPosition)
        {
            // A thumbnail from a position is only used when no ThumbnailSource is set, so a source
            // always takes priority.
            if (MediaPlayer.ThumbnailSource.IsNotNullOrWhiteSpace() || !thumbnailPosition.HasValue)
            {
                return;
            }
            Android.Views.View view = MediaPlayer.GetThumbnailView().ToPlatform(base.MauiContext);
            (base.PlatformView as RockMediaElement).SetThumbnailView(view);
        }

        private void PlatformMapEnableCast(bool castEnabled)
        {
        }

        private void PlatformMapFullScreen(bool isFullScreen)
        {
            // The flag must be set before the view is moved, because ShowFullScreen and
            // ExitFullScreen detach it from its parent.
            _updatingFullScreen = true;
            if (isFullScreen)
            {
                // When the change came from code rather than the button, a click is performed on a
                // child view found by id; when it came from the button that click already
                // happened.
                if (!_fullScreenRequestCameFromBtn)
                {
                    (base.PlatformView as MauiMediaElement).FindViewById(2131362044).PerformClick();
                }
                ShowFullScreen();
            }
            else
            {
                ExitFullScreen();
            }
            // Both flags are cleared after every call, so the next change is again treated as
            // coming from code.
            _fullScreenRequestCameFromBtn = false;
            _updatingFullScreen = false;
        }

        public override void PlatformArrange(Rect frame)
        {
            base.PlatformArrange(frame);
        }

        private void PlatformMapThumbnailSource(string source)
        {
            if (source.IsNullOrWhiteSpace())
            {
                return;
            }
            // An empty or whitespace source is ignored, leaving any current thumbnail in place.
            Android.Views.View view = MediaPlayer.GetThumbnailView().ToPlatform(base.MauiContext);
            (base.PlatformView as RockMediaElement).SetThumbnailView(view);
        }

        private void PlatformMapControlsContent(Microsoft.Maui.Controls.View content)
        {
            if (content == null)
            {
                return;
            }
            // Replaces every child of the controls host with the converted view, so only the
            // latest content is shown.
            FrameLayout frameLayout = (base.PlatformView as MauiMediaElement)?.FindViewById(2131362035) as FrameLayout;
            frameLayout.RemoveAllViews();
            global::Android.Views.View native = content.ToPlatform(base.MauiContext);
            frameLayout.AddView(native);
        }

        private void PlatformMapControlsContentTemplate(DataTemplate dataTemplate)
        {
            if (dataTemplate == null)
            {
                return;
            }
            // Template content that is not a MAUI View becomes null and is then ignored by
            // PlatformMapControlsContent.
            Microsoft.Maui.Controls.View content = dataTemplate.CreateContent() as Microsoft.Maui.Controls.View;
            PlatformMapControlsContent(content);
        }

        private void PlatformMapOverlayContent(Microsoft.Maui.Controls.View overlayContent)
        {
            if (overlayContent == null)
            {
                return;
            }
            // Same replacement pattern as the controls host, applied to the overlay host.
            FrameLayout frameLayout = (base.PlatformView as MauiMediaElement)?.FindViewById(2131362052) as FrameLayout;
            frameLayout.RemoveAllViews();
            global::Android.Views.View native = overlayContent.ToPlatform(base.MauiContext);
            frameLayout.AddView(native);
        }

        private void PlatformMapOverlayContentTemplate(DataTemplate dataTemplate)
        {
            if (dataTemplate == null)
            {
                return;
            }
            Microsoft.Maui.Controls.View content = dataTemplate.CreateContent() as Microsoft.Maui.Controls.View;
            PlatformMapOverlayContent(content);
        }

        private void InitializeCast()
        {
            // CastInitialized makes this run once; a second pass would create another CastPlayer
            // and add the listener events again.
            if (!MediaManager.CastInitialized)
            {
                UpdateCastButton();
                MediaManager.InitializeCast();
            }
        }

        private void UpdateCastButton()
        {

            // Hides a cast button already created here when Cast has been turned off on the
            // control.
            if (!MediaPlayer.IsCastEnabled && _castButton != null)
            {
                _castButton.Visibility = ViewStates.Gone;
            }
            LinearLayout aux = base.PlatformView.FindViewById(2131362029) as LinearLayout;
            // Nothing is replaced when the layout has no child with this id.
            if(aux.FindViewById(2131361927) == null)
            {
                return;
            }
            var oldCastButton = aux.FindViewById(2131361927);
            int oldCastButtonIndex = aux.IndexOfChild(oldCastButton);

            // The new button takes the old one's index, so its position among the sibling controls
            // stays the same.
            _castButton = new Cms.MediaCastButton().ToPlatform(base.MauiContext);
            aux.RemoveView(oldCastButton);
            aux.AddView(_castButton, oldCastButtonIndex);
        }

        private void ShowFullScreen()
        {
            // Guard so repeated true mappings do not save the fullscreen flags as the "original"
            // UI state.
            if (_isFullScreen)
            {
                return;
            }

            _isFullScreen = true;
            MainActivity mainActivity = Platform.CurrentActivity as MainActivity;
            _fullscreenOriginalSystemUiVisibility = (int)mainActivity.Window.DecorView.SystemUiVisibility;
            // Unlocks orientation while fullscreen; ExitFullScreen puts it back through
            // ResetOrientation.
            mainActivity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
            if (base.PlatformView.Parent is ViewGroup viewGroup)
            {
                // A fade-out transition is started on the old parent before the view is removed,
                // so that removal animates.
                Fade transition = new Fade(FadingMode.Out);
                TransitionManager.BeginDelayedTransition(viewGroup, transition);
                _originalParentView = viewGroup;
                _originalLayoutParams = base.PlatformView.LayoutParameters;
                viewGroup.RemoveView(base.PlatformView);
            }
            FrameLayout frameLayout;
            // Inside a cover sheet the view goes into a new FrameLayout added to the window's
            // decor view; otherwise it uses the activity's root layout.
            if (base.VirtualView.IsInCoverSheet())
            {
                frameLayout = new FrameLayout(mainActivity);
                (mainActivity.Window.DecorView as ViewGroup).AddView(frameLayout);
            }
            else
            {
                frameLayout = mainActivity.RootLayout;
            }
            if (frameLayout != null)
            {
                frameLayout.AddView(base.PlatformView);
                // Elevation is saved before being raised by one so the view draws above its new
                // siblings and can be restored exactly.
                _fullscreenElevation = base.PlatformView.Elevation;
                base.PlatformView.Elevation += 1f;
            }
            // Hides the status and navigation bars in sticky immersive mode and lays content out
            // behind them.
            mainActivity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LowProfile | SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen | SystemUiFlags.Immersive | SystemUiFlags.ImmersiveSticky);
        }

        private void ExitFullScreen()
        {
            // Guard so a false mapping without an earlier fullscreen does not move the view or
            // overwrite the UI flags.
            if (!_isFullScreen)
            {
                return;
            }

            _isFullScreen = false;
            MainActivity mainActivity = Platform.CurrentActivity as MainActivity;
            if (mainActivity != null)
            {
                // Restores the system UI flags saved by ShowFullScreen.
                mainActivity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)_fullscreenOriginalSystemUiVisibility;
                mainActivity.ResetOrientation();
            }
            base.PlatformView.Elevation = _fullscreenElevation;
            if (base.PlatformView.Parent is ViewGroup viewGroup)
            {
                bool returnToOriginalParent = false;
                // The view only goes back to its original parent if that parent is itself still
                // attached; otherwise it is just removed from the fullscreen host.
                if (_originalParentView != null && _originalParentView.Parent != null)
                {
                    returnToOriginalParent = true;
                }
                viewGroup.RemoveView(base.PlatformView);
                if (returnToOriginalParent)
                {
                    _originalParentView.AddView(base.PlatformView);
                    // The saved layout params are reapplied because the fullscreen host may have
                    // replaced them.
                    base.PlatformView.LayoutParameters = _originalLayoutParams;
                }
            }
        }
        /// <summary>
        /// Each Map method skips when the virtual view is not the Cms MediaPlayer and otherwise
        /// passes the property value to its Platform method.
        /// </summary>
        private static void MapTitle(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapTitle(mediaPlayer.Title);
            }
        }

        private static void MapBackgroundColor(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapBackgroundColor(mediaPlayer.BackgroundColor);
            }
        }

        private static void MapThumbnailPosition(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapThumbnailPosition(mediaPlayer.ThumbnailPosition);
            }
        }

        private static void MapControlsContentTemplate(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapControlsContentTemplate(mediaPlayer.ControlsContentTemplate);
            }
        }

        private static void MapControlsContent(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapControlsContent(mediaPlayer.ControlsContent);
            }
        }

        private static void MapOverlayContent(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapOverlayContent(mediaPlayer.OverlayContent);
            }
        }

        private static void MapOverlayContentTemplate(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapOverlayContentTemplate(mediaPlayer.OverlayContentTemplate);
            }
        }

        private static void MapThumbnailSource(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapThumbnailSource(mediaPlayer.ThumbnailSource);
            }
        }

        private static void MapIsFullScreen(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapFullScreen(mediaPlayer.IsFullScreen);
            }
        }

        private static void MapEnableCast(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapEnableCast(mediaPlayer.IsCastEnabled);
            }
        }

        private static void MapSubtitle(MediaPlayerHandler handler, MediaPlayer mediaPlayer)
        {
            if (handler.MediaPlayer != null)
            {
                handler.PlatformMapSubtitle(mediaPlayer.Subtitle);
            }
        }

        /// <summary>
        /// Null when the virtual view is some other media element, which is why every Map method
        /// checks it first.
        /// </summary>
        private IxroVo.Cms.MediaPlayer MediaPlayer => base.VirtualView as IxroVo.Cms.MediaPlayer;

        /// <summary>
        /// Builds on the base media element mapper, so the base properties are still mapped and
        /// these keys add the custom control's own properties.
        /// </summary>
        public static PropertyMapper<MediaPlayer, MediaPlayerHandler> MediaPlayerMapper = new PropertyMapper<MediaPlayer, MediaPlayerHandler>(MediaElementHandler.PropertyMapper)
        {
            ["IsFullScreen"] = MapIsFullScreen,
            ["IsCastEnabled"] = MapEnableCast,
            ["ThumbnailSource"] = MapThumbnailSource,
            ["OverlayContent"] = MapOverlayContent,
            ["OverlayContentTemplate"] = MapOverlayContentTemplate,
            ["ControlsContent"] = MapControlsContent,
            ["ControlsContentTemplate"] = MapControlsContentTemplate,
            ["ThumbnailPosition"] = MapThumbnailPosition,
            ["BackgroundColor"] = MapBackgroundColor,
            ["Title"] = MapTitle,
            ["Subtitle"] = MapSubtitle
        };

        public MediaPlayerHandler()
            : base(MediaPlayerMapper, MediaElementHandler.CommandMapper)
        {
        }

        /// <summary>
        /// Extends the base media manager with a Cast player, a shared listener and switching of
        /// the player bound to the player view.
        /// </summary>
        public class RockMediaManager : MediaManager
        {
            /// <summary>
            /// A single listener is attached to both the local and the Cast player, so its events
            /// fire for whichever one is playing.
            /// </summary>
            private IxroVo.Platforms.Android.Media.ExoPlayer.RockPlayerListener _rockPlayerListener;

            protected CastPlayer CastPlayer { get; private set; }

            private IPlayer CurrentPlayer { get; set; }

            public bool CastInitialized { get; set; }

            public Action PlaybackCompleted { get; set; }

            public RockMediaManager(IMauiContext context, IMediaElement mediaElement, IDispatcher dispatcher)
                : base(context, mediaElement, dispatcher)
            {
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                // The Cast player is disposed only on explicit disposal, after the base manager
                // has released its own resources.
                if (disposing)
                {
                    CastPlayer?.Dispose();
                    CastPlayer = null;
                }
            }

            public void UpdatePlayerView(bool enableCast)
            {
                if (_rockPlayerListener == null)
                {
                    _rockPlayerListener = new Platforms.Android.Media.ExoPlayer.RockPlayerListener();
                    _rockPlayerListener.OnPlaybackException += (s, e) =>
                    {
                        // When a live stream falls behind the available window, playback jumps to
                        // the default position and is prepared again rather than stopping with an
                        // error.
                        if (e.ErrorCode == PlaybackException.ErrorCodeBehindLiveWindow)
                        {
                            Player.SeekToDefaultPosition();
                            Player.Prepare();
                        }
                    };
                    Player.AddListener(_rockPlayerListener);
                }
                // The Cast player is chosen only when Cast is enabled, it has been created and a
                // session is available; otherwise the local player is used.
                if (enableCast && CastPlayer != null && CastPlayer.IsCastSessionAvailable)
                {
                    SetCurrentPlayer(CastPlayer);
                }
                else
                {
                    SetCurrentPlayer(Player);
                }
            }

            public void UpdateEnableCast(bool enabled)
            {
                // Only enabling before Cast setup has any effect, and it rebinds the view to the
                // local player.
                if (enabled && !CastInitialized)
                {
                    UpdatePlayerView(false);
                }
            }

            public void InitializeCast()
            {
                CastPlayer = new CastPlayer(CastContext.SharedInstance);
                // Both session events call UpdatePlayerView(true), which checks
                // IsCastSessionAvailable, so a new session moves playback to Cast and a lost one
                // moves it back to the local player.
                _rockPlayerListener.CastSessionAvailable += delegate
                {
                    UpdatePlayerView(true);
                };
                _rockPlayerListener.CastSessionUnavailable += delegate
                {
                    UpdatePlayerView(true);
                };
                _rockPlayerListener.PlaybackStateChanged += delegate (object s, int e)
                {
                    // End of playback on either player is reported through PlaybackCompleted,
                    // which the handler connects to the control.
                    if (e == IPlayer.StateEnded)
                    {
                        PlaybackCompleted?.Invoke();
                    }
                };
                CastPlayer.AddListener(_rockPlayerListener);
                CastPlayer.SetSessionAvailabilityListener(_rockPlayerListener);
                // Marks setup as done so neither the handler nor UpdateEnableCast runs it again.
                CastInitialized = true;
            }

            public IExoPlayer GetExoPlayer()
            {
                return Player;
            }

            public StyledPlayerView GetPlayerView()
            {
                return PlayerView;
            }

            public IMediaElement GetActiveMediaElement()
            {
                return MediaElement;
            }

            private void SetCurrentPlayer(IPlayer player)
            {
                // When the view already shows this player, nothing is reloaded; only CurrentPlayer
                // is updated.
                if (PlayerView.Player == player)
                {
                    CurrentPlayer = player;
                    return;
                }
                // Tapping hides the controller only for the local player; while casting the
                // controller is always shown, with no timeout and casting artwork.
                PlayerView.ControllerHideOnTouch = player == Player;
                if (player == CastPlayer)
                {
                    PlayerView.ControllerShowTimeoutMs = 0;
                    PlayerView.ShowController();
                    var drawable = global::Microsoft.Maui.ApplicationModel.Platform.AppContext.GetDrawable(Resource.Drawable.ic_casting);
                    PlayerView.DefaultArtwork = drawable;
                }
                else
                {
                    PlayerView.ControllerShowTimeoutMs = 5000;
                    PlayerView.DefaultArtwork = null;
                }
                // Position and play-when-ready carry over from the previous player unless its
                // state equals the value checked below, in which case the new player starts at 0
                // without autoplay; for example local playback at 42000 ms while playing moves to
                // Cast at 42000 ms and keeps playing.
                long positionMs = 0L;
                bool playWhenReady = false;
                IPlayer previousPlayer = CurrentPlayer;
                if (previousPlayer != null)
                {
                    if (previousPlayer.PlaybackState != 4)
                    {
                        positionMs = previousPlayer.CurrentPosition;
                        playWhenReady = previousPlayer.PlayWhenReady;
                    }
                    // The previous player is stopped and emptied before the new one loads, so both
                    // never play at once.
                    previousPlayer.Stop();
                    previousPlayer.ClearMediaItems();
                }
                string stringSafe = (MediaElement.Source as UriMediaSource)?.Uri.ToStringSafe();
                // Without a URI source nothing new is loaded and PlayerView.Player is left
                // unchanged, even though the previous player was already stopped.
                if (stringSafe.IsNullOrWhiteSpace())
                {
                    return;
                }
                // The media item is built only from the URI string of the current source.
                MediaItem mediaItem = new MediaItem.Builder().SetUri(stringSafe).SetMimeType("video/x-unknown").Build();
                CurrentPlayer = player;
                CurrentPlayer.SetMediaItem(mediaItem, positionMs);
                CurrentPlayer.PlayWhenReady = playWhenReady;
                CurrentPlayer.Prepare();
                // The view is rebound last, after the new player holds its item and has been
                // prepared.
                PlayerView.Player = CurrentPlayer;
            }
        }

        /// <summary>
        /// Native container that holds the player view and a thumbnail view that can be swapped or
        /// removed.
        /// </summary>
        private class RockMediaElement : MauiMediaElement
        {
            private Android.Views.View _thumbnailView;
            /// <summary>
            /// A weak reference, so the native view does not keep the control alive; a tap after
            /// the control is collected does nothing.
            /// </summary>
            private WeakReference<Cms.MediaPlayer> _mediaPlayerReference;
            public RockMediaElement(Context context, StyledPlayerView playerView, Cms.MediaPlayer mediaPlayer) : base(context, playerView)
            {
                _mediaPlayerReference = new WeakReference<Cms.MediaPlayer>(mediaPlayer);
                // Fills its parent in both directions with coordinator layout params.
                LayoutParameters = new AndroidX.CoordinatorLayout.Widget.CoordinatorLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }

            public void SetThumbnailView(Android.Views.View thumbnailView)
            {
                // The thumbnail is added to the first child only when that child is a
                // RelativeLayout; the new view is remembered either way.
                RelativeLayout thumbnailLayout = GetChildAt(0) as RelativeLayout;
                if (thumbnailLayout != null)
                {
                    // The previous thumbnail is detached first so only one is shown, and the new
                    // one is brought in front of the player.
                    if (_thumbnailView?.Parent != null)
                    {
                        _thumbnailView.RemoveFromParent();
                    }
                    thumbnailLayout.AddView(thumbnailView);
                    thumbnailView.Click += ThumbnailView_Click;
                    thumbnailView.BringToFront();
                }
                _thumbnailView = thumbnailView;
            }

            private void ThumbnailView_Click(object sender, EventArgs e)
            {
                if (_mediaPlayerReference.TryGetTarget(out var mediaPlayer))
                {
                    mediaPlayer.RaiseThumbnailTapped();
                }
            }

            public void HideThumbnail()
            {
                // Removes the thumbnail from its parent but keeps the reference, so a later
                // SetThumbnailView can still replace it.
                if (_thumbnailView != null && _thumbnailView.Parent != null)
                {
                    _thumbnailView.RemoveFromParent();
                }
            }
        }
    }
}
