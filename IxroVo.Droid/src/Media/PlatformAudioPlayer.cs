using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.Graphics;
using Android.Media;

using IxroVo.Droid;
using IxroVo.Media;

using Environment = System.Environment;

namespace IxroVo.Droid.Media
{
    /// <summary>
    /// Preserve stops the linker from removing members that are only reached indirectly.
    /// </summary>
    [Android.Runtime.Preserve( AllMembers = true )]
    public class PlatformAudioPlayer : IAudioPlayer, IMediaSessionDelegate
    {
        #region Fields

        /// <summary>
        /// Shared by all instances, so each load writes a new file name: cache0.wav, then
        /// cache1.wav, and so on.
        /// </summary>
        static int _cacheIndex = 0;

        /// <summary>
        /// The underlying player to control the audio.
        /// </summary>
        private MediaPlayer _player;

        /// <summary>
        /// The name of the cache audio file we are playing.
        /// </summary>
        private string _cacheFilename;

        /// <summary>
        /// A flag indicating if playback of the audio has finished.
        /// </summary>
        private bool _isFinished;

        /// <summary>
        /// A flag indicating if the audio should loop continuously.
        /// </summary>
        private bool _loop;

        /// <summary>
        /// The current Android media session that provides interoperability
        /// with other applications.
        /// </summary>
        private MediaSession _mediaSession;

        /// <summary>
        /// A flag that indicates if this media session has been disposed, which
        /// could happen via garbage collection or explicit Dispose().
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// The volume level of the player, between 0.0 and 1.0.
        /// </summary>
        private double _volume = 1.0;

        /// <summary>
        /// The set of metadata that will be associated with the current Media Session.
        /// </summary>
        private MediaSessionMetadata _mediaMetadata = new MediaSessionMetadata();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the duration of the current audio in seconds.
        /// </summary>
        /// <value>The duration in seconds.</value>
        public double Duration
        {
            get
            {
                // MediaPlayer reports milliseconds, so 183500 ms becomes 183.5 s. Returns 0 when
                // no player is loaded.
                return _player != null
                    ? _player.Duration / 1000.0
                    : 0;
            }
        }

        /// <summary>
        /// Gets the current position in seconds.
        /// </summary>
        /// <value>The current position in seconds.</value>
        public double CurrentPosition
        {
            get
            {
                return _player != null
                    ? _player.CurrentPosition / 1000.0
                    : 0;
            }
        }

        /// <summary>
        /// Gets or sets the volume. The value must be between 0 (no sound) and 1.0f (full).
        /// </summary>
        /// <value>The volume.</value>
        public double Volume
        {
            get
            {
                return _volume;
            }

            // The field keeps the value as given. SetVolume clamps only what reaches the player,
            // so Volume can read back 1.5 while the player plays at 1.0.
            set
            {
                // Set volume property field and volume on Player.
                SetVolume( _volume = value );
            }
        }

        /// <summary>
        /// Gets a flag that determines whether the audio is currently playing.
        /// </summary>
        /// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
        public bool IsPlaying
        {
            get
            {
                return _player?.IsPlaying ?? false;
            }
        }

        /// <summary>
        /// Gets or sets a flag determining if the playback of the audio has finished.
        /// </summary>
        /// <value><c>true</c> if this instance is finished; otherwise, <c>false</c>.</value>
        public bool IsFinished
        {
            get
            {
                return _isFinished;
            }

            set
            {
                // PropertyChanged is raised only on an actual change.
                if ( _isFinished != value )
                {
                    _isFinished = value;
                    OnPropertyChanged( nameof( IsFinished ) );
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag representing if the player should automatically loop itself.
        /// </summary>
        /// <value><c>true</c> if loop; otherwise, <c>false</c>.</value>
        public bool Loop
        {
            get
            {
                return _loop;
            }

            set
            {
                if ( _loop != value )
                {
                    _loop = value;

                    // With no player loaded, only the field changes.
                    if ( _player != null )
                    {
                        _player.Looping = _loop;
                    }

                    OnPropertyChanged( nameof( Loop ) );
                }
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether it is possible to seek.
        /// </summary>
        /// <value><c>true</c> if can seek; otherwise, <c>false</c>.</value>
        public bool CanSeek
        {
            get
            {
                // If there is a player than we can seek. Otherwise we have no
                // audio loaded so we can't seek.
                return _player != null;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Called when the audio playback has completed.
        /// </summary>
        public event EventHandler PlaybackEnded;

        /// <summary>
        /// Called when any properties of the audio change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformAudioPlayer"/> class.
        /// </summary>
        public PlatformAudioPlayer()
        {

        }

        /// <summary>
        /// Finalizes an instance of the <see cref="PlatformAudioPlayer"/> class.
        /// </summary>
        ~PlatformAudioPlayer()
        {
            // The finalizer path passes false, which releases nothing: the Java player and the
            // session may already be finalized, and this runs off the UI thread.
            Dispose( false );
        }

        /// <summary>
        /// Releases resources used by this instance.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> the object is being disposed. If <c>false</c> then the GC is disposing of it.</param>
        protected virtual void Dispose( bool disposing )
        {
            // If not disposed and there is a player...
            if ( !_isDisposed && _player != null )
            {
                // Delete the player.
                if ( disposing )
                {
                    DeletePlayer();
                }

                // Set only when a player existed, so disposing an instance that was never loaded
                // leaves the flag false.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion

        /// <summary>
        /// Loads the audio from the given stream asynchronously.
        /// </summary>
        /// <returns>true</returns>
        /// <c>false</c>
        /// <param name="audioStream">Audio stream.</param>
        public async Task<bool> LoadAsync( Stream audioStream )
        {
            // Kill the previous player and cache file.
            DeletePlayer();

            // The previous player, cache file and session are torn down first, so each load starts
            // with empty metadata and no session.
            _player = new MediaPlayer();
            _player.Completion += OnPlaybackEnded;

            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
            }

            // Create a new cache path
            _cacheFilename = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ), $"cache{_cacheIndex++}.wav" );

            // Copy the audio stream to the cache file.
            using ( var cacheStream = System.IO.File.Create( _cacheFilename ) )
            {
                // This copy is synchronous and reads from the stream's current position to its
                // end.
                audioStream.CopyTo( cacheStream );
            }

            // Set the audio file as the data source.
            try
            {
                // Metadata is read before the data source is set. A failure in either step falls
                // through to the Uri attempt, and if that also fails, the method returns false.
                await RetrieveMetadataAsync( _cacheFilename );
                _player.SetDataSource( _cacheFilename );
            }
            catch
            {
                try
                {
                    var context = global::Android.App.Application.Context;
                    // The second attempt passes the file path as a file Uri through the
                    // application context.
                    _player?.SetDataSource( context, global::Android.Net.Uri.FromFile( new Java.IO.File( _cacheFilename ) ) );
                }
                catch
                {
                    return false;
                }
            }

            return await PreparePlayerAsync();
        }

        /// <summary>
        /// Loads the audio from the given URI asynchronously.
        /// </summary>
        /// <returns>true</returns>
        /// <c>false</c>
        /// <param name="audioUri">Audio URI.</param>
        public async Task<bool> LoadAsync( Uri audioUri )
        {
            DeletePlayer();

            _player = new MediaPlayer();
            _player.Completion += OnPlaybackEnded;

            // Delete the old cache file.
            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
                _cacheFilename = null;
            }

            // Metadata is read from the remote address by a separate retriever. Exceptions here
            // propagate to the caller.
            await RetrieveMetadataAsync( audioUri.AbsoluteUri );

            // Set the audio file as the data source.
            global::Android.Net.Uri uri = global::Android.Net.Uri.Parse( audioUri.AbsoluteUri );
            _player.SetDataSource( Android.App.Application.Context, uri );

            return await PreparePlayerAsync();
        }

        /// <summary>
        /// Prepares the player while returning asynchronously.
        /// </summary>
        /// <returns>true</returns>
        /// <c>false</c>
        private Task<bool> PreparePlayerAsync()
        {
            // Prepare is synchronous and blocks the calling thread until the media is ready,
            // including buffering for a remote address. The returned task is already complete.
            IsFinished = false;

            // Prepare the track for playback.
            _player?.Prepare();

            // Post changed values.
            OnPropertyChanged( nameof( Duration ) );
            // These are raised after Prepare so that listeners read a populated Duration.
            OnPropertyChanged( nameof( CurrentPosition ) );
            OnPropertyChanged( nameof( CanSeek ) );

            // Re-assert the player's volume.
            SetVolume( _volume );

            // Returns false only when there is no player.
            return Task.FromResult( _player != null );
        }

        /// <summary>
        /// Deletes the audio player from the system.
        /// </summary>
        private void DeletePlayer()
        {
            // Pause playback
            if ( IsPlaying )
            {
                // Pausing first pushes a not-playing state to the session before the session is
                // disposed below.
                Pause();
            }

            // Release the player.
            if ( _player != null )
            {
                // The handler is detached so a released player cannot call back into this
                // instance.
                _player.Completion -= OnPlaybackEnded;
                _player.Release();
                _player.Dispose();
                _player = null;
            }

            // Remote the cache file.
            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
                _cacheFilename = null;
            }

            // Delete the session so it can be garbage collected.
            if ( _mediaSession != null )
            {
                // Disposing gives up the system session so another player can claim it.
                _mediaSession.Dispose();
                _mediaSession = null;
            }

            // Create a new metadata object that can be set when the media session is created.
            _mediaMetadata = new MediaSessionMetadata();
        }

        /// <summary>
        /// Deletes the file safely.
        /// </summary>
        /// <param name="path">The path.</param>
        private void DeleteFile( string path )
        {
            // Deletion failures are swallowed. A missing or locked file produces no error.
            if ( path.IsNotNullOrWhiteSpace() )
            {
                try
                {
                    System.IO.File.Delete( path );
                }
                catch ( System.Exception )
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Plays the audio from the current position.
        /// </summary>
        /// <returns></returns>
        public async Task PlayAsync()
        {
            // Does nothing until a load has created a player.
            if ( _player == null )
            {
                return;
            }

            // The session is requested on the first play. It may be null when another session is
            // playing or no service is running, and playback then continues without one.
            if ( _mediaSession == null )
            {
                _mediaSession = await MediaSession.TryGetSessionAsync();

                if ( _mediaSession != null )
                {
                    _mediaSession.Delegate = this;
                }
            }

            // Calling play while already playing restarts from the beginning instead of being
            // ignored.
            if ( IsPlaying )
            {
                // Make sure we restart playback.
                Pause();
                Seek( 0 );
            }

            IsFinished = false;
            _player.Start();

            OnPropertyChanged( nameof( IsPlaying ) );

            // Runs after Start so the session is shown as playing.
            UpdateSession();
        }

        /// <summary>
        /// Stops the audio. If played after this it will play from the beginning, not from where stopped.
        /// </summary>
        public void Stop()
        {
            // Playback is paused if running, and the position is always rewound to the start.
            if ( IsPlaying )
            {
                Pause();
            }

            Seek( 0 );

            IsFinished = true;

            // Releasing the session lets another player take it. The next PlayAsync requests a new
            // one.
            if ( _mediaSession != null )
            {
                _mediaSession.Dispose();
                _mediaSession = null;
            }
        }

        /// <summary>
        /// Pauses the audio.
        /// </summary>
        public void Pause()
        {
            _player?.Pause();

            OnPropertyChanged( nameof( IsPlaying ) );

            UpdateSession();
        }

        /// <summary>
        /// Seek the specified seconds position.
        /// </summary>
        /// <param name="position">Position in seconds.</param>
        public void Seek( double position )
        {
            if ( CanSeek )
            {
                // Seconds become milliseconds and are truncated: 12.3456 s becomes 12345 ms.
                _player?.SeekTo( ( int ) ( position * 1000.0 ) );
            }

            OnPropertyChanged( nameof( CurrentPosition ) );

            UpdateSession();
        }

        /// <summary>
        /// Sets the volume of the audio from 0 - 100% (0.0 - 1.0).
        /// </summary>
        /// <param name="volume">Volume in percent (0.0 - 1).</param>
        private void SetVolume( double volume )
        {
            // Clamped to 0.0–1.0, so 1.5 plays as 1.0 and -0.2 as 0.0. The same value is applied
            // to both channels.
            volume = Math.Max( 0.0, volume );
            volume = Math.Min( 1.0, volume );

            _player?.SetVolume( ( float ) volume, ( float ) volume );

            OnPropertyChanged( nameof( Volume ) );
        }

        /// <summary>
        /// Retrieves all the metadata for the given file into the media metadata
        /// object so it can be used for the media session.
        /// </summary>
        /// <param name="url">The URL of the media to retrieve information about.</param>
        /// <returns>A <see cref="Task"/> that represents when the operation has completed.</returns>
        private async Task RetrieveMetadataAsync( string url )
        {
            var metadata = new MediaSessionMetadata();

            var retriever = new MediaMetadataRetriever();

            try
            {
                // Extract the meta data from the URL.
                if ( url.Contains( "://" ) )
                {
                    // Anything containing "://" is treated as a remote address and passed with an
                    // empty header set. Anything else is opened as a local path.
                    retriever.SetDataSource( url, new Dictionary<string, string>() );
                }
                else
                {
                    retriever.SetDataSource( url );
                }

                metadata.Title = retriever.ExtractMetadata( MetadataKey.Title );
                metadata.Artist = retriever.ExtractMetadata( MetadataKey.Artist );
                metadata.Album = retriever.ExtractMetadata( MetadataKey.Album );

                // Check for cover artwork
                var coverArt = retriever.GetEmbeddedPicture();

                // Missing or empty art leaves CoverArtwork unset, and a decode that returns null
                // is skipped.
                if ( coverArt != null && coverArt.Length > 0 )
                {
                    var artwork = await BitmapFactory.DecodeByteArrayAsync( coverArt, 0, coverArt.Length );

                    if ( artwork != null )
                    {
                        metadata.CoverArtwork = new PlatformMediaSessionArtwork( artwork );
                    }
                }

                // Assigned only after every extraction succeeds, so a throw leaves _mediaMetadata
                // as it was.
                _mediaMetadata = metadata;
            }
            finally
            {
                retriever?.Dispose();
            }
        }

        /// <summary>
        /// Updates the session metadata so any open interfaces know the current
        /// playback position and state.
        /// </summary>
        private void UpdateSession()
        {
            _mediaMetadata.IsPlaying = IsPlaying;

            // Without a session, nothing is published, but the IsPlaying value is still stored in
            // the metadata.
            _mediaSession?.UpdateMetadataAsync( _mediaMetadata );
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        void OnPropertyChanged( [CallerMemberName]string propertyName = null )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        #region IMediaSessionDelegate

        /// <summary>
        /// Called when the system would like the media to begin playing.
        /// </summary>
        void IMediaSessionDelegate.Play()
        {
            PlayAsync();
        }

        /// <summary>
        /// Called when the system would like the media to pause playing.
        /// </summary>
        void IMediaSessionDelegate.Pause()
        {
            Pause();
        }

        /// <summary>
        /// Called when the system would like to media session to stop and no longer be active.
        /// </summary>
        void IMediaSessionDelegate.Stop()
        {
            Stop();
        }

        /// <summary>
        /// Called when the system would like to change the volume.
        /// </summary>
        /// <param name="volume">The new volume level.</param>
        void IMediaSessionDelegate.SetVolume( double volume )
        {
            SetVolume( volume );
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Called when the audio playback completes.
        /// </summary>
        /// <param name="sender">The object instance that triggered this event.</param>
        /// <param name="e">The event arguments that describe the event.</param>
        void OnPlaybackEnded( object sender, System.EventArgs e )
        {
            // Stop runs first, so IsFinished is already true and the session released before
            // listeners are told playback ended.
            Stop();

            // Signal to any user we have finished playing the audio.
            PlaybackEnded?.Invoke( this, EventArgs.Empty );
        }

        #endregion
    }
}
