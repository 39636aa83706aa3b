/*
 * Runs an Android media session and its playback notification for audio played elsewhere in the
 * app, and takes or gives up audio focus for it. Callers reach the service through
 * MediaPlayerServiceBinder and call SetMetadata. That call creates the session through
 * PrepareSession if needed, publishes the metadata, asks for focus when playing, and then sets the
 * playback state. The state update redraws the notification from the controller's metadata.
 * Intents carrying the four action strings arrive in OnStartCommand and become transport-control
 * calls on the session. Focus changes go to the active shared MediaSession's delegate, and Clear
 * or OnUnbind remove the notification.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Media;
using Android.Support.V4.Media.Session;

using AndroidX.Core.App;
using AndroidX.Media.Session;

using IxroVo.Media;

namespace IxroVo.Droid.Media
{
    /// <summary>
    /// Not exported, so only this app can start or bind it; the intent filter lists the four
    /// actions that OnStartCommand handles.
    /// </summary>
    [Service( Exported = false )]
    [IntentFilter( new[] { ActionPlay, ActionPause, ActionStop, ActionPlayPause } )]
    public class MediaPlayerService : Service, AudioManager.IOnAudioFocusChangeListener
    {
        // ShowNotification and ClearNotification share this id, so each Notify replaces the
        // previous notification in place and Cancel removes exactly that one.
        private const int NotificationId = 4097;

        public const string ActionPlay = "rock.mobile.media.play";
        public const string ActionPause = "rock.mobile.media.pause";
        public const string ActionPlayPause = "rock.mobile.media.playpause";
        public const string ActionStop = "rock.mobile.media.stop";

        // Null until PrepareSession runs; UpdatePlaybackState and ShowNotification rely on it, and
        // the controller below is built from its token.
        private MediaSessionCompat _mediaSession;
        private MediaControllerCompat _mediaController;
        // True only while a granted focus request is held. SetMetadata asks for focus only when
        // this is false, and Clear abandons focus only when it is true.
        private bool _hasAudioFocus;
        // Kept only on API 26 and above, because abandoning focus there needs the same request
        // object that was granted.
        private AudioFocusRequestClass _audioFocusRequest;

        private IBinder _mediaPlayerServiceBinder;
        // Last state passed to UpdatePlaybackState, or 0 before any call. It drives the play/pause
        // toggle in OnStartCommand, the notification button and whether the notification is
        // ongoing.
        private int _mediaPlayerState;

        // Creates the session once and does nothing on later calls, so both OnStartCommand and
        // SetMetadata can call it freely. Tapping the session reopens MainActivity, and ClearTop
        // with SingleTop reuses an existing instance instead of stacking a new one.
        public void PrepareSession()
        {
            if ( _mediaSession != null )
            {
                return;
            }

            var sessionIntent = new Intent( ApplicationContext, typeof( MainActivity ) );
            sessionIntent.SetFlags( ActivityFlags.ClearTop
                                    | ActivityFlags.SingleTop );

            var sessionPendingIntent = PendingIntent.GetActivity( ApplicationContext, 0, sessionIntent, PendingIntentFlags.Immutable );

            // Media button events are routed to the component named by
            // RemoteControlBroadcastReceiver within this package.
            var mediaButtonReceiverComponentName = new ComponentName( ApplicationContext.PackageName, new RemoteControlBroadcastReceiver().ComponentName );
            _mediaSession = new MediaSessionCompat( ApplicationContext, "MediaPlayer", mediaButtonReceiverComponentName, sessionPendingIntent );

            // The controller reads the session's metadata back in ShowNotification and sends
            // transport controls in OnStartCommand.
            _mediaController = new MediaControllerCompat( ApplicationContext, _mediaSession.SessionToken );

            _mediaSession.Active = true;
            _mediaSession.SetCallback( new MediaSessionCallback() );

            // I guess this is a requirement on old devices.
            if ( Build.VERSION.SdkInt < BuildVersionCodes.O )
            {
                _mediaSession.SetFlags( MediaSessionCompat.FlagHandlesMediaButtons | MediaSessionCompat.FlagHandlesTransportControls );
            }
        }

        // Publishes the state with position 0, speed 1.0 and the current elapsed-realtime
        // timestamp, and always offers play, pause and play/pause. The field is set first because
        // ShowNotification reads it. Only playing and paused redraw the notification; any other
        // state leaves the current notification as it is.
        private void UpdatePlaybackState( int state )
        {
            _mediaPlayerState = state;

            var actions = PlaybackStateCompat.ActionPlay | PlaybackStateCompat.ActionPause | PlaybackStateCompat.ActionPlayPause;
            var playbackState = new PlaybackStateCompat.Builder()
                .SetActions( actions )
                .SetState( state, 0, 1.0f, SystemClock.ElapsedRealtime() );

            _mediaSession.SetPlaybackState( playbackState.Build() );

            if ( state == PlaybackStateCompat.StatePlaying || state == PlaybackStateCompat.StatePaused )
            {
                ShowNotification();
            }
        }

        // Builds the media-style notification from the controller's current metadata, so
        // SetMetadata must have published metadata before this runs.
        private void ShowNotification()
        {
            if ( _mediaSession == null )
            {
                return;
            }

            var mediaMetadata = _mediaController.Metadata;

            var resultIntent = new Intent( ApplicationContext, typeof( MainActivity ) );

            resultIntent.SetFlags( ActivityFlags.ClearTop
                                    | ActivityFlags.SingleTop );

            var resultPendingIntent = PendingIntent.GetActivity( ApplicationContext, 0, resultIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent );

            var mediaStyle = new AndroidX.Media.App.NotificationCompat.MediaStyle();
            mediaStyle.SetMediaSession( _mediaSession.SessionToken );

            NotificationCompat.Builder builder;
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
            {
                // On API 26 and greater, you need to use notification channels for your media playback.
                // Unlike audio focus, this is always required even if you do not wish to interact with the
                // content in any way.
                var channel = new NotificationChannel( "MediaPlayback", "Media Playback", NotificationImportance.Default );
                // A null sound keeps every notification update silent.
                channel.SetSound( null, null );
                channel.Description = "Notifications related to media playback.";
                var service = ( NotificationManager ) GetSystemService( NotificationService );
                // Creating a channel with an id that already exists does not add a second one, so
                // this can run on every update.
                service.CreateNotificationChannel( channel );
                builder = new NotificationCompat.Builder( ApplicationContext, "MediaPlayback" );
            }
            else
            {
                builder = new NotificationCompat.Builder( ApplicationContext );
            }

            // Title, artist and album fill the three text lines; any of them that SetMetadata
            // skipped as blank is absent from the metadata. The notification is ongoing only while
            // playing, so a paused one can be swiped away.
            builder.SetContentTitle( mediaMetadata.GetString( MediaMetadataCompat.MetadataKeyTitle ) )
                .SetContentText( mediaMetadata.GetString( MediaMetadataCompat.MetadataKeyArtist ) )
                .SetContentInfo( mediaMetadata.GetString( MediaMetadataCompat.MetadataKeyAlbum ) )
                .SetSmallIcon( Resource.Drawable.ic_maybe_ro )
                .SetContentIntent( resultPendingIntent )
                .SetShowWhen( false )
                .SetOngoing( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
                .SetVisibility( (int) NotificationVisibility.Public );

            // Artwork is present only when SetMetadata received a PlatformMediaSessionArtwork.
            var largeIcon = mediaMetadata.GetBitmap( MediaMetadataCompat.MetadataKeyArt );

            if ( largeIcon != null )
            {
                builder.SetLargeIcon( largeIcon );
            }

            AddPlayPauseAction( builder );

            // Index 0 is the single play or pause action added just above, so it stays visible in
            // the collapsed view.
            mediaStyle.SetShowActionsInCompactView( 0 );
            builder.SetStyle(mediaStyle);

            var notificationManager = NotificationManagerCompat.From( ApplicationContext );
            notificationManager.Notify( NotificationId, builder.Build() );
        }

        private void ClearNotification()
        {
            var notificationManager = NotificationManagerCompat.From( ApplicationContext );
            notificationManager.Cancel( NotificationId );
        }

        // Adds one button that is the opposite of the current state: pause while playing, and play
        // otherwise, including paused and the initial 0. Its pending intent delivers a media
        // button event for that action to the session.
        private void AddPlayPauseAction( NotificationCompat.Builder builder )
        {
            NotificationCompat.Action action;
            if ( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
            {
                var pauseIntent = MediaButtonReceiver.BuildMediaButtonPendingIntent( this, PlaybackStateCompat.ActionPause );
                action = new NotificationCompat.Action.Builder( Android.Resource.Drawable.IcMediaPause, "Pause", pauseIntent ).Build();
            }
            else
            {
                var playIntent = MediaButtonReceiver.BuildMediaButtonPendingIntent( this, PlaybackStateCompat.ActionPlay );
                action = new NotificationCompat.Action.Builder( Android.Resource.Drawable.IcMediaPlay, "Play", playIntent ).Build();
            }

            builder.AddAction( action );
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand( Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId )
        {
            // These handlers use _mediaController, which exists only after PrepareSession, so it
            // is called first; a media button can arrive before the first SetMetadata.
            if ( intent != null )
            {
                PrepareSession();
            }

            // A null intent or an unknown action falls through to the base result without touching
            // the controller.
            if ( intent?.Action == ActionPlay )
            {
                _mediaController.GetTransportControls().Play();
            }
            else if ( intent?.Action == ActionPause )
            {
                _mediaController.GetTransportControls().Pause();
            }
            else if ( intent?.Action == ActionPlayPause )
            {
                // The toggle uses the last published state, so anything other than playing,
                // including the state before the first update, resumes play.
                if ( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
                {
                    _mediaController.GetTransportControls().Pause();
                }
                else
                {
                    _mediaController.GetTransportControls().Play();
                }
            }
            else if ( intent?.Action == ActionStop )
            {
                _mediaController.GetTransportControls().Stop();
            }

            return base.OnStartCommand( intent, flags, startId );
        }

        // Each bind returns a new binder that wraps this same service instance.
        public override IBinder OnBind( Intent intent )
        {
            _mediaPlayerServiceBinder = new MediaPlayerServiceBinder( this );
            return _mediaPlayerServiceBinder;
        }

        // Unbinding removes the notification but keeps the session and any audio focus that is
        // held; only Clear releases focus.
        public override bool OnUnbind( Intent intent )
        {
            ClearNotification();
            return base.OnUnbind( intent );
        }

        #region AudioManager.IOnAudioFocusChangeListener

        // Passes focus changes to the delegate of whichever shared media session is active, and
        // does nothing if there is none. Regaining focus plays and restores full volume after a
        // duck. A transient duck lowers the volume to 0.1 instead of pausing, which matches
        // SetWillPauseWhenDucked(false). Permanent loss stops and temporary loss pauses.
        public void OnAudioFocusChange( [GeneratedEnum] AudioFocus focusChange )
        {
            switch ( focusChange )
            {
                case AudioFocus.Gain:
                    MediaSession.GetActiveMediaSession()?.Delegate?.Play();
                    MediaSession.GetActiveMediaSession()?.Delegate?.SetVolume( 1 );
                    break;
                case AudioFocus.Loss:
                    MediaSession.GetActiveMediaSession()?.Delegate?.Stop();
                    break;
                case AudioFocus.LossTransient:
                    MediaSession.GetActiveMediaSession()?.Delegate?.Pause();
                    break;
                case AudioFocus.LossTransientCanDuck:
                    MediaSession.GetActiveMediaSession()?.Delegate?.SetVolume( 0.1 );
                    break;
            }
        }

        #endregion

        // Removes the notification and gives up audio focus if it is held. The call matches how
        // focus was requested: the stored request on API 26 and above, or the listener itself
        // below that. The session stays prepared.
        public void Clear()
        {
            ClearNotification();

            var audioManager = ( AudioManager ) GetSystemService( AudioService );

            if ( _hasAudioFocus )
            {
                if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
                {
                    audioManager.AbandonAudioFocusRequest( _audioFocusRequest );
                    _audioFocusRequest = null;
                }
                else
                {
                    audioManager.AbandonAudioFocus( this );
                }
                _hasAudioFocus = false;
            }
        }

        // Only non-blank title, artist and album values are stored, so an empty field is left out
        // rather than shown as an empty string.
        public void SetMetadata( MediaSessionMetadata metadata )
        {
            var builder = new MediaMetadataCompat.Builder();

            if ( metadata.Title.IsNotNullOrWhiteSpace() )
            {
                builder.PutString( MediaMetadataCompat.MetadataKeyTitle, metadata.Title );
            }

            if ( metadata.Artist.IsNotNullOrWhiteSpace() )
            {
                builder.PutString( MediaMetadataCompat.MetadataKeyArtist, metadata.Artist );
            }

            if ( metadata.Album.IsNotNullOrWhiteSpace() )
            {
                builder.PutString( MediaMetadataCompat.MetadataKeyAlbum, metadata.Album );
            }

            // Any other artwork type is ignored, and the notification then shows no large icon.
            if ( metadata.CoverArtwork is PlatformMediaSessionArtwork platformArtwork )
            {
                builder.PutBitmap( MediaMetadataCompat.MetadataKeyArt, platformArtwork.Bitmap );
            }

            // On the first call the session may not exist yet, so it is created before use.
            PrepareSession();
            _mediaSession.SetMetadata( builder.Build() );

            // Focus is requested only while playing and not already held, so repeated updates skip
            // the request. A denied request leaves the flag false, and the next playing update
            // asks again.
            if ( metadata.IsPlaying && !_hasAudioFocus )
            {
                var audioManager = ( AudioManager ) GetSystemService( AudioService );

                if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
                {
                    // On API 26 and above the listener is set on the request, so OnAudioFocusChange
                    // runs on both paths.
                    var focusRequestClass = new AudioFocusRequestClass.Builder( AudioFocus.Gain )
                        .SetOnAudioFocusChangeListener( this )
                        .SetWillPauseWhenDucked( false )
                        .Build();

                    var hasAudioFocus = audioManager.RequestAudioFocus( focusRequestClass );

                    _hasAudioFocus = hasAudioFocus == AudioFocusRequest.Granted;
                    // The request is stored even when focus is not granted; Clear uses it only
                    // when _hasAudioFocus is true.
                    _audioFocusRequest = focusRequestClass;
                }
                else
                {
                    // Below API 26 the listener is passed directly, and focus applies to the music
                    // stream.
                    var hasAudioFocus = audioManager.RequestAudioFocus( this, Stream.Music, AudioFocus.Gain );
                    _hasAudioFocus = hasAudioFocus == AudioFocusRequest.Granted;
                }
            }

            // The state is always playing or paused here, so every SetMetadata call ends by
            // refreshing the notification.
            UpdatePlaybackState( metadata.IsPlaying ? PlaybackStateCompat.StatePlaying : PlaybackStateCompat.StatePaused );
        }
    }

    /// <summary>
    /// Returned by OnBind so a client in the same process can get the service instance and call its
    /// public methods.
    /// </summary>
    public class MediaPlayerServiceBinder : Binder
    {
        private readonly MediaPlayerService service;

        public MediaPlayerServiceBinder( MediaPlayerService service )
        {
            this.service = service;
        }

        public MediaPlayerService GetMediaPlayerService()
        {
            return service;
        }
    }
}
