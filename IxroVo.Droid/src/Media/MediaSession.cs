using System;
using System.Threading.Tasks;

using Android.Graphics;

using IxroVo.Media;

using Xamarin.Forms;

namespace IxroVo.Droid.Media
{
    /// <summary>
    /// Only one instance at a time is recorded as active. Instances that were replaced are marked
    /// inactive and stop sending metadata to the service.
    /// </summary>
    public class MediaSession : IMediaSession, IDisposable
    {
        public MediaSession()
        {
        }

        /// <summary>
        /// The only active media session. Since Android devices only have one
        /// MediaSession shared between all applications, we enforce only one
        /// Media Session even though the code in iOS might allow for multiple.
        /// When the user requests a new media session, then we invalidate the
        /// previous one.
        /// </summary>
        static readonly WeakReference<MediaSession> _activeSession = new WeakReference<MediaSession>( null, true );

        /// <summary>
        /// A semaphore used to protext the _activeSession object when multiple actions
        /// are being taken. This ensures that only 1 action can occur at a time.
        /// </summary>
        static readonly System.Threading.SemaphoreSlim _semaphore = new System.Threading.SemaphoreSlim( 1, 1 );

        /// <summary>
        /// The delegate that can act on this media session.
        /// </summary>
        WeakReference<IMediaSessionDelegate> _delegate = new WeakReference<IMediaSessionDelegate>( null );

        /// <summary>
        /// A flag indicating if this session is still the active session.
        /// </summary>
        bool _isActive = true;

        /// <summary>
        /// A flag indicating if we should be responding to playback requests.
        /// </summary>
        bool _isPlaying = false;

        /// <summary>
        /// Gets or sets the delegate that will handle control requests from the user.
        /// </summary>
        /// <value>The delegate.</value>
        public IMediaSessionDelegate Delegate
        {
            get
            {
                if ( _delegate.TryGetTarget( out IMediaSessionDelegate delegateInstance ) )
                {
                    return delegateInstance;
                }

                return null;
            }

            set
            {
                _delegate.SetTarget( value );
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MediaSession"/> class.
        /// </summary>
        ~MediaSession()
        {
            // The finalizer and Dispose share ClearSession, so a session that is never disposed
            // still clears the service once it is collected, but only if it is still the active
            // one.
            ClearSession( this );
        }

        /// <summary>
        /// Releases all resources of this object, which invalidates the session.
        /// </summary>
        public void Dispose()
        {
            ClearSession( this );
        }

        /// <summary>
        /// Clears the session if it is currently the active media session.
        /// </summary>
        /// <param name="session">The session.</param>
        static void ClearSession( MediaSession session )
        {
            // This is a blocking wait rather than WaitAsync because the finalizer and Dispose
            // cannot await.
            _semaphore.Wait();

            try
            {
                // Only the active session clears the service. Disposing an older, replaced session
                // leaves the newer session's state alone.
                if ( _activeSession.TryGetTarget( out MediaSession activeSession ) && activeSession == session )
                {
                    MainActivity.ActiveMediaPlayerService?.Clear();

                    _activeSession.SetTarget( null );
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Gets the active media session or null if there is none.
        /// </summary>
        /// <returns>MediaSession.</returns>
        internal static MediaSession GetActiveMediaSession()
        {
            _semaphore.Wait();

            try
            {
                if ( _activeSession.TryGetTarget( out MediaSession activeSession ) )
                {
                    return activeSession;
                }

                return null;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Attempt to get a new session for us to play back audio through the
        /// Android Media Session.
        /// </summary>
        /// <returns>A task that indicates if the session request was granted and the new media session.</returns>
        public static async Task<MediaSession> TryGetSessionAsync()
        {
            await _semaphore.WaitAsync();

            try
            {
                // Without the service there is nowhere to publish, so no session is handed out.
                if ( MainActivity.ActiveMediaPlayerService == null )
                {
                    return null;
                }

                // A previous session that is still playing keeps ownership, and the caller gets
                // null. Otherwise the old session is marked inactive, which turns its later
                // UpdateMetadataAsync calls into no-ops.
                if ( _activeSession.TryGetTarget( out MediaSession activeSession ) && activeSession != null )
                {
                    // Only allow session to become active again if the previous
                    // active session is not trying to play anything.
                    if ( activeSession._isPlaying )
                    {
                        return null;
                    }
                    else
                    {
                        activeSession._isActive = false;
                    }
                }

                var session = new MediaSession();
                // The reference is weak, so the session stays registered only while the caller
                // holds it.
                _activeSession.SetTarget( session );

                return session;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Updates the media session metadata on the device.
        /// </summary>
        /// <param name="metadata">The metadata that describes the session and is shown to the user.</param>
        /// <returns>A task that indicates when the update has completed.</returns>
        public async Task UpdateMetadataAsync( MediaSessionMetadata metadata )
        {
            // Replaced sessions return here so they cannot overwrite the metadata of the session
            // that took over.
            if ( !_isActive )
            {
                return;
            }

            // This flag decides whether a later TryGetSessionAsync call may take over from this
            // session.
            _isPlaying = metadata.IsPlaying;

            var service = MainActivity.ActiveMediaPlayerService;

            if ( service != null )
            {
                // Calls into the service are marshalled to the main thread.
                await Device.InvokeOnMainThreadAsync( () =>
                {
                    service.SetMetadata( metadata );
                } );
            }
        }
    }
}
