/*
 * Runs an Android service that owns a compat media session, turns media-button presses and custom
 * actions into transport controls, and posts a playback notification.
 * RemoteControlBroadcastReceiver maps key codes onto the four action strings and starts this
 * service with them. OnStartCommand prepares the session on first use and sends the matching
 * transport control, which MediaSessionCallback forwards to the active MediaSession's delegate.
 * Audio-focus changes go straight to that delegate. Clients reach the service object through
 * MediaPlayerServiceBinder. Unbinding or Clear removes the notification.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Media;
using Android.Support.V4.Media.Session;
using AndroidX.Core.App;
using AndroidX.Media.Session;

using Java.Interop;

using IxroVo.Media;

using Debug = System.Diagnostics.Debug;
using MediaMetadata = Android.Media.MediaMetadata;
using KeyEvent = Android.Views.KeyEvent;
using KeyEventActions = Android.Views.KeyEventActions;
using Keycode = Android.Views.Keycode;
using String = Java.Lang.String;

namespace IxroVo.Droid.Media
{
    [Service( Exported = false )]
    [IntentFilter( new[] { ActionPlay, ActionPause, ActionStop, ActionPlayPause } )]
    public class MediaPlayerService : Service, AudioManager.IOnAudioFocusChangeListener
    {
        #region Fields

        // One fixed id, so each Notify replaces the previous notification instead of adding
        // another, and ClearNotification can cancel it.
        private const int NotificationId = 4097;

        // The four action strings are the only commands OnStartCommand acts on; the receiver below
        // sends them.
        public const string ActionPlay = "rock.mobile.media.play";

        public const string ActionPause = "rock.mobile.media.pause";

        public const string ActionPlayPause = "rock.mobile.media.playpause";

        public const string ActionStop = "rock.mobile.media.stop";

        private MediaSessionCompat _mediaSession;

        private MediaControllerCompat _mediaController;

        private bool _hasAudioFocus;

        private AudioFocusRequestClass _audioFocusRequest;

        private IBinder _mediaPlayerServiceBinder;

        // Last state given to UpdatePlaybackState, as a PlaybackStateCompat constant. It starts at
        // 0, which is none, so the first play/pause toggle plays.
        private int _mediaPlayerState;

        #endregion

        #region Methods

        // Returns at once when a session already exists, so OnStartCommand can call it on every
        // command. SingleTop with ClearTop makes the launch intent bring back the running
        // MainActivity rather than stack a new one. The controller is bound to the session token,
        // and OnStartCommand sends transport controls through it.
        public void PrepareSession()
        {
            if ( _mediaSession != null )
            {
                return;
            }

            var intent = new Intent( ApplicationContext, typeof( MainActivity ) );
            intent.SetFlags( ActivityFlags.SingleTop | ActivityFlags.ClearTop );
            var pendingIntent = PendingIntent.GetActivity( ApplicationContext, 0, intent, PendingIntentFlags.Immutable );

            var remoteControlReceiver = new ComponentName( ApplicationContext.PackageName, new RemoteControlBroadcastReceiver().ComponentName );
            _mediaSession = new MediaSessionCompat( ApplicationContext, "MediaPlayer", remoteControlReceiver, pendingIntent );
            _mediaController = new MediaControllerCompat( ApplicationContext, _mediaSession.SessionToken );

            _mediaSession.Active = true;
            _mediaSession.SetCallback( new MediaSessionCallback() );

            // Below API 26 these flags must be set for the session to get media-button and
            // transport events; from 26 on both are always handled.
            if ( ( int ) Build.VERSION.SdkInt < 26 )
            {
                _mediaSession.SetFlags( MediaSessionCompat.FlagHandlesMediaButtons | MediaSessionCompat.FlagHandlesTransportControls );
            }
        }

        // Publishes the state at position 0 and speed 1.0, stamped with elapsed realtime. Only
        // playing and paused refresh the notification, so a stopped state leaves any posted
        // notification as it was.
        private void UpdatePlaybackState( int state )
        {
            _mediaPlayerState = state;

            var builder = new PlaybackStateCompat.Builder()
                .SetActions( PlaybackStateCompat.ActionPlayPause | PlaybackStateCompat.ActionPlay | PlaybackStateCompat.ActionPause )
                .SetState( state, 0, 1.0f, SystemClock.ElapsedRealtime() );

            _mediaSession.SetPlaybackState( builder.Build() );

            if ( state == PlaybackStateCompat.StatePlaying || state == PlaybackStateCompat.StatePaused )
            {
                ShowNotification();
            }
        }

        // Rebuilds the whole notification from the controller's current title, artist, album and
        // art on each call. Without a prepared session it returns without posting.
        private void ShowNotification()
        {
            if ( _mediaSession == null )
            {
                return;
            }

            var metadata = _mediaController.Metadata;

            var intent = new Intent( ApplicationContext, typeof( MainActivity ) );
            intent.SetFlags( ActivityFlags.SingleTop | ActivityFlags.ClearTop );
            var pendingIntent = PendingIntent.GetActivity( ApplicationContext, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable );

            var style = new AndroidX.Media.App.NotificationCompat.MediaStyle();
            style.SetMediaSession( _mediaSession.SessionToken );

            NotificationCompat.Builder builder;

            // From API 26 a notification needs a channel; creating one again with the same id
            // keeps the existing channel.
            if ( ( int ) Build.VERSION.SdkInt >= 26 )
            {
                var channel = new NotificationChannel( "MediaPlayback", "Media Playback", NotificationImportance.Default );
                // No sound, so each refresh of the notification stays silent.
                channel.SetSound( null, null );
                channel.Description = "Notifications related to media playback.";

                var notificationManager = ( NotificationManager ) GetSystemService( NotificationService );
                notificationManager.CreateNotificationChannel( channel );

                builder = new NotificationCompat.Builder( ApplicationContext, "MediaPlayback" );
            }
            else
            {
                builder = new NotificationCompat.Builder( ApplicationContext );
            }

            builder.SetContentTitle( metadata.GetString( MediaMetadata.MetadataKeyTitle ) )
                .SetContentText( metadata.GetString( MediaMetadata.MetadataKeyArtist ) )
                .SetContentInfo( metadata.GetString( MediaMetadata.MetadataKeyAlbum ) )
                .SetSmallIcon( 2131231228 )
                .SetContentIntent( pendingIntent )
                .SetShowWhen( false )
                .SetOngoing( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
                .SetVisibility( NotificationCompat.VisibilityPublic );

            var bitmap = metadata.GetBitmap( MediaMetadata.MetadataKeyArt );
            if ( bitmap != null )
            {
                builder.SetLargeIcon( bitmap );
            }

            AddPlayPauseAction( builder );
            // Index 0 is the only action added, the play/pause button, and it stays visible in the
            // collapsed media layout.
            style.SetShowActionsInCompactView( 0 );
            builder.SetStyle( style );

            NotificationManagerCompat.From( ApplicationContext ).Notify( NotificationId, builder.Build() );
        }

        private void ClearNotification()
        {
            NotificationManagerCompat.From( ApplicationContext ).Cancel( NotificationId );
        }

        // Offers the opposite of the current state: Pause while playing, Play otherwise. Each
        // button sends a media-button pending intent for its key.
        private void AddPlayPauseAction( NotificationCompat.Builder builder )
        {
            NotificationCompat.Action action;

            if ( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
            {
                var intent = MediaButtonReceiver.BuildMediaButtonPendingIntent( this, PlaybackStateCompat.ActionPause );
                action = new NotificationCompat.Action.Builder( Android.Resource.Drawable.IcMediaPause, "Pause", intent ).Build();
            }
            else
            {
                var intent = MediaButtonReceiver.BuildMediaButtonPendingIntent( this, PlaybackStateCompat.ActionPlay );
                action = new NotificationCompat.Action.Builder( Android.Resource.Drawable.IcMediaPlay, "Play", intent ).Build();
            }

            builder.AddAction( action );
        }

        #endregion

        #region Service Implementation

        // Maps the custom actions onto transport controls, which arrive in MediaSessionCallback.
        // PrepareSession is called first so _mediaController exists. Unknown actions only fall
        // through to the base result.
        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand( Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId )
        {
            // A null intent skips session preparation and only returns the base result.
            if ( intent == null )
            {
                return base.OnStartCommand( intent, flags, startId );
            }

            PrepareSession();

            if ( intent.Action == ActionPlay )
            {
                _mediaController.GetTransportControls().Play();
            }
            else if ( intent.Action == ActionPause )
            {
                _mediaController.GetTransportControls().Pause();
            }
            else if ( intent.Action == ActionPlayPause )
            {
                // Decided from the last recorded state; any state but playing, including the
                // initial one, leads to Play.
                if ( _mediaPlayerState == PlaybackStateCompat.StatePlaying )
                {
                    _mediaController.GetTransportControls().Pause();
                }
                else
                {
                    _mediaController.GetTransportControls().Play();
                }
            }
            else if ( intent.Action == ActionStop )
            {
                _mediaController.GetTransportControls().Stop();
            }

            return base.OnStartCommand( intent, flags, startId );
        }

        public override IBinder OnBind( Intent intent )
        {
            // Each bind creates a new binder, but every binder returns this same service.
            _mediaPlayerServiceBinder = new MediaPlayerServiceBinder( this );

            return _mediaPlayerServiceBinder;
        }

        public override bool OnUnbind( Intent intent )
        {
            // Drops the notification on unbind; the session stays prepared.
            ClearNotification();

            return base.OnUnbind( intent );
        }

        #endregion

        #region AudioManager.IOnAudioFocusChangeListener

        // Gaining focus resumes play at full volume. Permanent loss stops and transient loss
        // pauses. Ducking lowers volume to 0.1 without pausing. With no active session or delegate
        // nothing happens, and any other value is ignored.
        public void OnAudioFocusChange( [GeneratedEnum] AudioFocus focusChange )
        {
            MediaSession activeSession;

            switch ( focusChange )
            {
                case AudioFocus.Gain:
                    activeSession = MediaSession.GetActiveMediaSession();
                    activeSession?.Delegate?.Play();
                    activeSession?.Delegate?.SetVolume( 1.0 );
                    break;

                case AudioFocus.Loss:
                    activeSession = MediaSession.GetActiveMediaSession();
                    activeSession?.Delegate?.Stop();
                    break;

                case AudioFocus.LossTransient:
                    activeSession = MediaSession.GetActiveMediaSession();
                    activeSession?.Delegate?.Pause();
                    break;

                case AudioFocus.LossTransientCanDuck:
                    activeSession = MediaSession.GetActiveMediaSession();
                    activeSession?.Delegate?.SetVolume( 0.1 );
                    break;
            }
        }

        #endregion

        // Removes the notification. Focus is abandoned only when it is recorded as held, with the
        // call matching the device level: the stored request from API 26, the listener form
        // before. Clearing the flag makes a second call stop after the notification.
        public void Clear()
        {
            ClearNotification();

            var audioManager = ( AudioManager ) GetSystemService( AudioService );

            if ( _hasAudioFocus )
            {
                if ( ( int ) Build.VERSION.SdkInt >= 26 )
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

        public void SetMetadata( MediaSessionMetadata metadata )
        {
        }

        // Exported so media-button broadcasts from outside the app can reach it.
        [BroadcastReceiver( Exported = true )]
        [IntentFilter( new[] { Intent.ActionMediaButton } )]
        public class RemoteControlBroadcastReceiver : BroadcastReceiver
        {
            // Java class name of this receiver; PrepareSession builds the session's ComponentName
            // from it.
            public string ComponentName => Class.Name;

            public override void OnReceive( Context context, Intent intent )
            {
                if ( intent.Action != Intent.ActionMediaButton )
                    return;

                var keyEvent = ( KeyEvent ) intent.GetParcelableExtra( Intent.ExtraKeyEvent );
                // Only key-down is handled, so one press and release gives one command rather than
                // two.
                if ( keyEvent == null || keyEvent.Action != KeyEventActions.Down )
                    return;

                string action;
                switch ( keyEvent.KeyCode )
                {
                    case Keycode.Headsethook:
                    case Keycode.MediaPlayPause:
                        action = ActionPlayPause;
                        break;

                    case Keycode.MediaPlay:
                        action = ActionPlay;
                        break;

                    case Keycode.MediaPause:
                        action = ActionPause;
                        break;

                    case Keycode.MediaStop:
                        action = ActionStop;
                        break;

                    // Other keys, such as next and previous, return without starting the service.
                    default:
                        return;
                }

                var serviceIntent = new Intent( context, typeof( MediaPlayerService ) );
                serviceIntent.SetAction( action );
                context.StartService( serviceIntent );
            }
        }
    }

    /// <summary>
    /// Returned from OnBind, so a client in the same process gets the service object directly.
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
