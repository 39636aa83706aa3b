/*
 * Coordinates Google Cast playback for one media source at a time, through a single shared
 * instance that registers itself with the Cast SessionManager when it is constructed. A source
 * claims the session with RequestSession and gives it up with ReleaseSession. While a source and a
 * session both exist, the instance registers a RemoteMediaClient status callback and a progress
 * listener, and forwards start, abort, end, progress and finished-playback events to the source.
 * The framework's start, resume and end notifications update the current session. SetupCast, Play,
 * Pause and SeekTo drive the remote player of that session.
 */
using Android.Content;
using Android.Gms.Cast;
using Android.Gms.Cast.Framework;
using Android.Gms.Cast.Framework.Media;

using Java.Lang;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Cast session manager listener.
    /// </summary>
    public class SessionManagerListener : Java.Lang.Object, ISessionManagerListener, RemoteMediaClient.IProgressListener
    {
        #region Types

        /// <summary>
        /// Adapts RemoteMediaClient status callbacks to the owning listener. The outer class
        /// already derives from Java.Lang.Object, and C# allows only one base class.
        /// </summary>
        private class CallbackListener : RemoteMediaClient.Callback
        {
            private readonly SessionManagerListener _listener;

            public CallbackListener( SessionManagerListener listener )
            {
                _listener = listener;
            }

            public override void OnStatusUpdated()
            {
                base.OnStatusUpdated();
                _listener.OnStatusUpdated();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The instance is created when the type is first used. Its constructor reads
        /// CastContext.SharedInstance, so if that is null the session manager and session stay
        /// null.
        /// </summary>
        public static SessionManagerListener Instance { get; } = new SessionManagerListener();

        /// <summary>
        /// False when there is no session or no remote client.
        /// </summary>
        public bool IsPlaying => _castSession?.RemoteMediaClient?.IsPlaying == true;

        #endregion

        #region Fields

        private readonly SessionManager _sessionManager;

        private CastSession _castSession;

        private ICastSource _source;

        private readonly CallbackListener _callbackListener;

        #endregion

        #region Constructor

        private SessionManagerListener()
        {
            _callbackListener = new CallbackListener( this );

            // When SharedInstance is null, no listener is added. Otherwise, a session that is
            // already connected is picked up here.
            _sessionManager = CastContext.SharedInstance?.SessionManager;
            _castSession = _sessionManager?.CurrentCastSession;
            _sessionManager?.AddSessionManagerListener( this );
        }
        #endregion

        public bool IsCastSupported()
        {
            return CastContext.SharedInstance != null;
        }

        #region Public Methods

        /// <summary>
        /// Makes source the active source, then reports whether a cast session is connected.
        /// </summary>
        public bool RequestSession(ICastSource source)
        {
            // Do nothing if they are the same source, other than
            // reporting whether the session is still connected.
            if ( _source == source )
            {
                return _castSession != null;
            }

            // When switching away from a previous source, remote playback is stopped and both
            // listeners are detached before the old source is told its session was aborted.
            if (_source != null)
            {
                if (_castSession != null)
                {
                    _castSession.RemoteMediaClient.Stop();
                    _castSession.RemoteMediaClient.RemoveProgressListener( this );
                    _castSession.RemoteMediaClient.UnregisterCallback( _callbackListener );
                }

                _source.CastSessionAborted();
            }

            // Passing null releases the current source without attaching a new one, and only
            // reports whether a session exists.
            _source = source;

            if ( _castSession != null && _source != null )
            {
                _source?.CastSessionStarted();

                _castSession.RemoteMediaClient.RegisterCallback( _callbackListener );
                // Progress updates are requested every 1000 ms.
                _castSession.RemoteMediaClient.AddProgressListener( this, 1000 );
            }

            return _castSession != null;
        }

        public bool ReleaseSession(ICastSource source)
        {
            // Only the active source can release. A null or different source leaves everything
            // unchanged and returns false.
            if ( _source == source && source != null )
            {
                _source.CastSessionEnded();
                _source = null;

                // By the time Stop runs, the source has been cleared and both listeners removed,
                // so status changes from the stop are not delivered here.
                if ( _castSession?.RemoteMediaClient != null )
                {
                    _castSession.RemoteMediaClient.RemoveProgressListener( this );
                    _castSession.RemoteMediaClient.UnregisterCallback( _callbackListener );

                    _castSession.RemoteMediaClient.Stop();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads a buffered stream at uri into the current session. Position and duration go
        /// straight to the Cast builders, which take milliseconds. A current cast session is
        /// required before calling.
        /// </summary>
        public void SetupCast(string uri, int position, int duration, bool autoPlay)
        {
            MediaInfo mediaInfo = new MediaInfo.Builder( uri )
                .SetStreamType( MediaInfo.StreamTypeBuffered )
                .SetStreamDuration( duration )
                .Build();

            MediaLoadOptions options = new MediaLoadOptions.Builder()
                .SetAutoplay( autoPlay )
                .SetPlayPosition( position )
                .Build();

            _castSession.RemoteMediaClient.Load( mediaInfo, options );
        }

        /// <summary>
        /// Play, Pause and SeekTo do nothing when there is no session or no remote client.
        /// </summary>
        public void Play()
        {
            _castSession?.RemoteMediaClient?.Play();
        }

        public void Pause()
        {
            _castSession?.RemoteMediaClient?.Pause();
        }

        public void SeekTo( int position )
        {
            _castSession?.RemoteMediaClient?.Seek( position );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reached through CallbackListener. The source is told playback finished only when the
        /// player is idle because the media ended; idle for any other reason is ignored.
        /// </summary>
        private void OnStatusUpdated()
        {
            var remoteMediaClient = _castSession.RemoteMediaClient;
            if ( remoteMediaClient.PlayerState == MediaStatus.PlayerStateIdle )
            {
                if ( remoteMediaClient.MediaStatus?.IdleReason == MediaStatus.IdleReasonFinished )
                {
                    _source.CastSessionPlaybackFinished();
                }
            }
        }

        #endregion

        #region ISessionManagerListener

        /// <summary>
        /// Detaches the listeners and clears the session, but keeps the source, so a later session
        /// start registers again and restarts that source.
        /// </summary>
        public void OnSessionEnded( Object objectSession, int error )
        {
            _castSession?.RemoteMediaClient?.RemoveProgressListener( this );
            _castSession?.RemoteMediaClient?.UnregisterCallback( _callbackListener );

            _castSession = null;
            _source?.CastSessionEnded();
        }

        /// <summary>
        /// The starting, ending, resuming, suspended and failure notifications are ignored. Only
        /// started, resumed and ended change state.
        /// </summary>
        public void OnSessionEnding( Object objectSession )
        {
        }

        public void OnSessionResumeFailed( Object objectSession, int error )
        {
        }

        public void OnSessionResumed( Object objectSession, bool wasSuspended )
        {
            // A session already held is kept; otherwise the resumed session is adopted.
            if ( _castSession == null )
            {
                _castSession = objectSession as CastSession;
            }

            if ( _source != null && _castSession?.RemoteMediaClient != null )
            {
                // The listeners are removed before being added again, so a resume does not leave
                // duplicate registrations.
                _castSession.RemoteMediaClient.RemoveProgressListener( this );
                _castSession.RemoteMediaClient.UnregisterCallback( _callbackListener );

                // A source that kept casting through a suspension was already started; starting
                // it again would reload the media.
                if ( !wasSuspended )
                {
                    _source.CastSessionStarted();
                }

                _castSession.RemoteMediaClient.RegisterCallback( _callbackListener );
                _castSession.RemoteMediaClient.AddProgressListener( this, 1000 );
            }
        }

        public void OnSessionResuming( Object objectSession, string sessionId )
        {
        }

        public void OnSessionStartFailed( Object objectSession, int error )
        {
        }

        public void OnSessionStarted( Object objectSession, string sessionId )
        {
            // The framework's session replaces any current one. If no source has asked to cast
            // yet, RequestSession does the registration later.
            _castSession = (CastSession)objectSession;
            if ( _source != null)
            {
                _source.CastSessionStarted();
                _castSession.RemoteMediaClient.RegisterCallback( _callbackListener );
                _castSession.RemoteMediaClient.AddProgressListener( this, 1000 );
            }
        }

        public void OnSessionStarting( Object objectSession )
        {
        }

        public void OnSessionSuspended( Object objectSession, int reason )
        {
        }

        #endregion

        #region IProgressListener

        public void OnProgressUpdated( long progressMs, long durationMs )
        {
            // Progress and duration arrive as long milliseconds and are narrowed to int for the
            // source.
            _source.CastSessionProgress( (int)progressMs, (int)durationMs );
        }

        #endregion
    }
}
