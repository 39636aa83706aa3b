/*
 * Keeps at most one app-wide active media session, held by a static weak reference and guarded by
 * a one-slot semaphore so creating, looking up and clearing don't interleave. TryGetSessionAsync
 * returns null when no service is running or when the current session reports playing. Otherwise
 * it deactivates the older session and replaces it. Sessions pass playback metadata to the service
 * on the main thread. MediaSessionCallback sends system transport commands back to whichever
 * session is active.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Android.Content;
using Android.Media.Session;
using Android.OS;
using Android.Support.V4.Media.Session;

using Microsoft.Maui.ApplicationModel;

using IxroVo.Media;

namespace IxroVo.Droid.Media
{
    public class MediaSession : IMediaSession, IDisposable
    {
        /// <summary>
        /// Tracks resurrection, so while a session is being finalized the reference still yields
        /// it. That lets the finalizer's ClearSession match it and clear it.
        /// </summary>
        private static readonly WeakReference<MediaSession> _activeSession = new WeakReference<MediaSession>( null, true );

        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim( 1, 1 );

        /// <summary>
        /// Weak so the session does not keep its delegate, the player, alive.
        /// </summary>
        private WeakReference<IMediaSessionDelegate> _delegate = new WeakReference<IMediaSessionDelegate>( null );

        /// <summary>
        /// Turned off when a newer session replaces this one; after that UpdateMetadataAsync does
        /// nothing.
        /// </summary>
        private bool _isActive = true;

        private bool _isPlaying;

        public IMediaSessionDelegate Delegate
        {
            get
            {
                return _delegate.TryGetTarget( out var result ) ? result : null;
            }

            set
            {
                _delegate.SetTarget( value );
            }
        }

        ~MediaSession()
        {
            ClearSession( this );
        }

        public void Dispose()
        {
            ClearSession( this );
        }

        private static void ClearSession( MediaSession session )
        {
            _semaphore.Wait();
            try
            {
                // Clears only while this session is still the active one, so disposing a replaced
                // session leaves the newer one's notification and focus untouched.
                if ( _activeSession.TryGetTarget( out var existingSession ) && existingSession == session )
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

        internal static MediaSession GetActiveMediaSession()
        {
            _semaphore.Wait();
            try
            {
                if ( _activeSession.TryGetTarget( out var activeSession ) )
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

        public static async Task<MediaSession> TryGetSessionAsync()
        {
            await _semaphore.WaitAsync();
            try
            {
                var service = MainActivity.ActiveMediaPlayerService;
                if ( service == null )
                {
                    return null;
                }

                if ( _activeSession.TryGetTarget( out var existingSession ) && existingSession != null )
                {
                    // A playing session blocks any new one: a second player starting now gets null
                    // and runs without a session.
                    if ( existingSession._isPlaying )
                    {
                        return null;
                    }

                    // The old session stays with its owner but stops forwarding metadata.
                    existingSession._isActive = false;
                }

                var session = new MediaSession();
                _activeSession.SetTarget( session );

                return session;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task UpdateMetadataAsync( MediaSessionMetadata metadata )
        {
            if ( !_isActive )
            {
                return;
            }

            _isPlaying = metadata.IsPlaying;

            var service = MainActivity.ActiveMediaPlayerService;
            if ( service != null )
            {
                // Service calls are marshalled to the main thread; with no service running the
                // metadata goes nowhere.
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    service.SetMetadata( metadata );
                } );
            }
        }
    }

    /// <summary>
    /// Play, pause and stop reach whichever session is active when the command arrives. Skip and
    /// custom actions only call the base.
    /// </summary>
    public class MediaSessionCallback : MediaSessionCompat.Callback
    {
        public override void OnPause()
        {
            MediaSession.GetActiveMediaSession()?.Delegate?.Pause();

            base.OnPause();
        }

        public override void OnPlay()
        {
            MediaSession.GetActiveMediaSession()?.Delegate?.Play();

            base.OnPlay();
        }

        public override void OnSkipToNext()
        {
            base.OnSkipToNext();
        }

        public override void OnSkipToPrevious()
        {
            base.OnSkipToPrevious();
        }

        public override void OnStop()
        {
            MediaSession.GetActiveMediaSession()?.Delegate?.Stop();

            base.OnStop();
        }

        public override void OnCustomAction( string action, Bundle extras )
        {
            base.OnCustomAction( action, extras );
        }
    }
}
