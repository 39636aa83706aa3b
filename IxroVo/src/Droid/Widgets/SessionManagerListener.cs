using System;

using Android.Gms.Cast;
using Android.Gms.Cast.Framework;
using Android.Gms.Cast.Framework.Media;
using Android.Runtime;
using Java.Interop;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Manages all the lifetime-heavy session information.
    /// </summary>
    public class SessionManagerListener : Java.Lang.Object, ISessionManagerListener, RemoteMediaClient.IProgressListener
    {
        /// <summary>
        /// Returns a shared instance of this class.
        /// </summary>
        public static SessionManagerListener Instance { get; } = new SessionManagerListener();

        /// <summary>
        /// Gets a value indicating whether the remote media is currently playing.
        /// </summary>
        public bool IsPlaying => _castSession?.RemoteMediaClient?.IsPlaying ?? false;

        /// <summary>
        /// Represents the session manager. This is a singleton and its lifetime should match the application scope.
        /// </summary>
        private readonly SessionManager _sessionManager;

        /// <summary>
        /// The cast session
        /// </summary>
        private CastSession _castSession;

        /// <summary>
        /// The cast source we are trying to update.
        /// </summary>
        private ICastSource _source;

        /// <summary>
        /// The callback listener.
        /// </summary>
        private readonly CallbackListener _callbackListener;

        /// <summary>
        /// Private so that Instance is the only listener registered with the session manager; the
        /// single shared listener is what lets one cast source at a time own the session.
        /// </summary>
        private SessionManagerListener()
        {
            _callbackListener = new CallbackListener( this );

            // SharedInstance can be null when casting is unavailable, so every later use of the
            // session manager or session must tolerate null.
            _sessionManager = CastContext.SharedInstance?.SessionManager;
            // Picks up a session that already exists when the singleton is first touched, so a
            // source can attach without waiting for OnSessionStarted.
            _castSession = _sessionManager?.CurrentCastSession;

            _sessionManager?.AddSessionManagerListener( this );
        }

        /// <summary>
        /// Determines if the device has the capability to do casting.
        /// </summary>
        /// <returns><c>true</c> if this instance is cast supported; otherwise, <c>false</c>.</returns>
        public bool IsCastSupported()
        {
            return CastContext.SharedInstance != null;
        }

        /// <summary>
        /// Requests the startup of a session for the given cast source. If that content is already controlling the session, nothing happens.
        /// </summary>
        /// <param name="source">The cast source.</param>
        /// <returns><c>true</c> if #castSession is not null (meaning we may have a working cast session); otherwise, <c>false</c>.</returns>
        public bool RequestSession( ICastSource source )
        {
            // Asking again for the same source changes nothing and only reports whether a session
            // is present.
            if ( _source == source )
            {
                return _castSession != null;
            }

            // A different source is taking over: the previous one's playback is stopped, its
            // listeners are detached, and it is told it lost the session, before the new source is
            // assigned.
            if ( _source != null )
            {
                if ( _castSession != null )
                {
                    _castSession.RemoteMediaClient.Stop();
                    _castSession.RemoteMediaClient.RemoveProgressListener( this );
                    _castSession.RemoteMediaClient.UnregisterCallback( _callbackListener );
                }

                _source.CastSessionAborted();
            }

            // Allow the new cast to take over, and assign it the callbacks.
            _source = source;

            // With no session yet, the source is only remembered; OnSessionStarted later registers
            // the callbacks and notifies it.
            if ( _castSession != null && _source != null )
            {
                _source?.CastSessionStarted();

                _castSession.RemoteMediaClient.RegisterCallback( _callbackListener );
                // Progress is reported every 1000 ms, and OnProgressUpdated forwards each report
                // to the current source.
                _castSession.RemoteMediaClient.AddProgressListener( this, 1000 );
            }

            return _castSession != null;
        }

        /// <summary>
        /// Confirms that the source content is done with the cast session. If it is more than likely session is going to be freed up.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns><c>true</c> if the item is relesed; otherwise, <c>false</c>.</returns>
        public bool ReleaseSession( ICastSource source )
        {
            // Only the source that holds the session can release it; a null or stale source gets
            // false and nothing changes.
            if ( _source == source && source != null )
            {
                _source.CastSessionEnded();
                _source = null;

                // Remove the callbacks, stop the current cast.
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
        /// Plays the specificed media item.
        /// </summary>
        /// <param name="uri">The uri to play.</param>
        public void SetupCast( string uri, int position, int duration, bool autoPlay )
        {
            // Position and duration are passed through unchanged, so they must be in the units the
            // cast media APIs expect.
            var mediaInfo = new MediaInfo.Builder( uri )
                .SetStreamType( MediaInfo.StreamTypeBuffered )
                .SetStreamDuration( duration )
                .Build();

            var playOptions = new MediaLoadOptions.Builder()
                .SetAutoplay( autoPlay )
                .SetPlayPosition( position )
                .Build();

            // Assumes RequestSession returned true; with no session this dereferences null.
            _castSession.RemoteMediaClient.Load( mediaInfo, playOptions );
        }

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

        /// <summary>
        /// What to do when the session status updates.
        /// </summary>
        private void OnStatusUpdated()
        {
            var player = _castSession.RemoteMediaClient;

            if ( player.PlayerState == MediaStatus.PlayerStateIdle )
            {
                // Only a natural end of media counts as finished; stops, errors and interruptions
                // also leave the player idle but are not reported.
                if ( player.MediaStatus?.IdleReason == MediaStatus.IdleReasonFinished )
                {
                    _source.CastSessionPlaybackFinished();
                }
            }
        }

        #region ISessionManagerListener

        public void OnSessionEnded( Java.Lang.Object objectSession, int error )
        {
            // When no session was tracked, the ending session is adopted just so its listeners can
            // be detached.
            if ( _castSession == null )
            {
                _castSession = objectSession as CastSession;
            }

            _castSession.RemoteMediaClient?.RemoveProgressListener( this );
            _castSession.RemoteMediaClient?.UnregisterCallback( _callbackListener );
            // The source is kept after the session ends, so a new session started later reattaches
            // to the same source in OnSessionStarted.
            _castSession = null;

            _source?.CastSessionEnded();
        }

        public void OnSessionEnding( Java.Lang.Object objectSession )
        {
        }

        public void OnSessionResumeFailed( Java.Lang.Object objectSession, int error )
        {
        }

        public void OnSessionResumed( Java.Lang.Object objectSession, bool wasSuspended )
        {
            if ( _castSession == null )
            {
                _castSession = objectSession as CastSession;
            }

            if ( _source != null && _castSession?.RemoteMediaClient != null )
            {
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

        public void OnSessionResuming( Java.Lang.Object objectSession, string sessionId )
        {
            if ( _castSession == null )
            {
                _castSession = objectSession as CastSession;
            }
        }

        public void OnSessionStartFailed( Java.Lang.Object objectSession, int error )
        {
        }

        public void OnSessionStarted( Java.Lang.Object objectSession, string sessionId )
        {
            if ( _castSession == null )
            {
                _castSession = objectSession as CastSession;
            }

            // Always replaces the tracked session with the newly started one, whatever the check
            // above did.
            _castSession = objectSession as CastSession;
            if ( _source != null )
            {
                _source.CastSessionStarted();

                _castSession.RemoteMediaClient.RegisterCallback( _callbackListener );
                _castSession.RemoteMediaClient.AddProgressListener( this, 1000 );
            }
        }

        public void OnSessionStarting( Java.Lang.Object objectSession )
        {
        }

        public void OnSessionSuspended( Java.Lang.Object objectSession, int reason )
        {
        }

        #endregion

        #region IProgressListener

        /// <summary>
        /// Called when progress has been updated.
        /// </summary>
        /// <param name="progressMs">The progress in milliseconds.</param>
        /// <param name="durationMs">The duration in milliseconds.</param>
        public void OnProgressUpdated( long progressMs, long durationMs )
        {
            // Milliseconds are narrowed to int, which only holds values below about 24.8 days.
            _source.CastSessionProgress( ( int ) progressMs, ( int ) durationMs );
        }

        #endregion

        /// <summary>
        /// Handles the status updated for the current remote client.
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
                // The base callback runs first, then the outer listener reacts to the new status.
                base.OnStatusUpdated();

                _listener.OnStatusUpdated();
            }
        }
    }
}
