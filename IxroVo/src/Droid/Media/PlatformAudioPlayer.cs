/*
 * Plays one audio clip through Android's MediaPlayer and ties it into the app-wide media session.
 * A stream is first copied to a numbered file in the documents folder; a URI is played directly.
 * Both read title, artist, album and cover art, then prepare synchronously. On play the player
 * takes a session when it can and becomes its delegate, so system commands call back into Play,
 * Pause, Stop and SetVolume. Each state change pushes metadata to the session. A new load or
 * Dispose tears down the previous player, cache file and session.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Android.Graphics;
using Android.Media;
using Android.Net;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

using IxroVo.Media;

using MediaMetadata = IxroVo.Media.MediaSessionMetadata;

namespace IxroVo.Droid.Media
{
    [Android.Runtime.Preserve( AllMembers = true )]
    public class PlatformAudioPlayer : IAudioPlayer, IMediaSessionDelegate
    {
        #region Fields

        private bool _isFinished;

        private double _volume = 1.0;

        private bool _loop;

        /// <summary>
        /// Shared by all instances, so successive loads get cache0.wav, cache1.wav and so on.
        /// </summary>
        private static int _cacheIndex;

        private MediaPlayer _player;

        private string _cacheFilename;

        private MediaSession _mediaSession;

        private MediaMetadata _mediaMetadata = new MediaMetadata();

        private bool _isDisposed;

        #endregion

        #region Properties

        public event EventHandler PlaybackEnded;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// MediaPlayer reports milliseconds; dividing by 1000 gives seconds, e.g. 90500 becomes
        /// 90.5.
        /// </summary>
        public double Duration => _player != null ? ( double ) _player.Duration / 1000 : 0;

        public double CurrentPosition => _player != null ? ( double ) _player.CurrentPosition / 1000 : 0;

        public double Volume
        {
            get
            {
                return _volume;
            }

            set
            {
                // Stores the value unclamped while SetVolume clamps what reaches the player, so
                // 1.5 reads back as 1.5 but plays at 1.0.
                SetVolume( _volume = value );
            }
        }

        public bool IsPlaying => _player?.IsPlaying == true;

        public bool IsFinished
        {
            get
            {
                return _isFinished;
            }

            set
            {
                if ( _isFinished != value )
                {
                    _isFinished = value;
                    OnPropertyChanged();
                }
            }
        }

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
                    if ( _player != null )
                    {
                        _player.Looping = _loop;
                    }

                    OnPropertyChanged();
                }
            }
        }

        public bool CanSeek => _player != null;

        #endregion

        #region Constructors

        public PlatformAudioPlayer()
        {
        }

        ~PlatformAudioPlayer()
        {
            Dispose( false );
        }

        #endregion

        protected virtual void Dispose( bool disposing )
        {
            // A player that never loaded, or one already torn down, returns here, so nothing is
            // released twice.
            if ( _isDisposed || _player == null )
            {
                return;
            }

            // Only explicit Dispose tears down the player and session; the finalizer path leaves
            // other managed objects alone.
            if ( disposing )
            {
                DeletePlayer();
            }

            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose( disposing: true );
            GC.SuppressFinalize( this );
        }

        public async Task<bool> LoadAsync( Stream audioStream )
        {
            // Releases any earlier player, cache file and session before the new ones take their
            // place.
            DeletePlayer();

            _player = new MediaPlayer();
            _player.Completion += OnPlaybackEnded;

            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
            }

            _cacheFilename = System.IO.Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.MyDocuments ), $"cache{_cacheIndex++}.wav");

            var cacheFile = File.Create( _cacheFilename );
            // The whole stream is copied synchronously, and the file is closed before the
            // retriever and player open it.
            audioStream.CopyTo( cacheFile );
            cacheFile.Close();

            // Reads metadata, then sets a path data source. If either throws, it retries with a
            // file URI through the app context, and only a second failure returns false.
            try
            {
                await RetrieveMetadataAsync( _cacheFilename );
                _player.SetDataSource( _cacheFilename );
            }
            catch
            {
                try
                {
                    var context = Android.App.Application.Context;
                    _player?.SetDataSource( context, Android.Net.Uri.FromFile( new Java.IO.File( _cacheFilename ) ) );
                }
                catch
                {
                    return false;
                }
            }

            return await PreparePlayerAsync();
        }

        public async Task<bool> LoadAsync( System.Uri audioUri )
        {
            DeletePlayer();

            _player = new MediaPlayer();
            _player.Completion += OnPlaybackEnded;

            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
                _cacheFilename = null;
            }

            // Unlike the stream overload, failures here propagate to the caller rather than
            // returning false.
            await RetrieveMetadataAsync( audioUri.AbsoluteUri );

            var uri = Android.Net.Uri.Parse( audioUri.AbsoluteUri );
            _player.SetDataSource( Android.App.Application.Context, uri );

            return await PreparePlayerAsync();
        }

        /// <summary>
        /// Prepare runs synchronously, so the task comes back already finished and is true whenever
        /// a player exists. It then raises change events for Duration, CurrentPosition and CanSeek,
        /// and reapplies the stored volume to the new player.
        /// </summary>
        private Task<bool> PreparePlayerAsync()
        {
            IsFinished = false;

            _player?.Prepare();
            OnPropertyChanged( nameof( Duration ) );
            OnPropertyChanged( nameof( CurrentPosition ) );
            OnPropertyChanged( nameof( CanSeek ) );

            SetVolume( _volume );

            return Task.FromResult( _player != null );
        }

        /// <summary>
        /// Pausing first pushes the paused state to the session before it is disposed. Unhooking
        /// Completion keeps a released player from calling OnPlaybackEnded. Resetting metadata
        /// makes the next load start empty.
        /// </summary>
        private void DeletePlayer()
        {
            if ( IsPlaying )
            {
                Pause();
            }

            if ( _player != null )
            {
                _player.Completion -= OnPlaybackEnded;

                _player.Release();
                _player.Dispose();
                _player = null;
            }

            if ( _cacheFilename != null )
            {
                DeleteFile( _cacheFilename );
                _cacheFilename = null;
            }

            if ( _mediaSession != null )
            {
                _mediaSession.Dispose();
                _mediaSession = null;
            }

            _mediaMetadata = new MediaMetadata();
        }

        /// <summary>
        /// Deletion errors are swallowed, so teardown always continues.
        /// </summary>
        private void DeleteFile( string path )
        {
            if ( path.IsNotNullOrWhiteSpace() )
            {
                try
                {
                    File.Delete( path );
                }
                catch
                {
                }
            }
        }

        public async Task PlayAsync()
        {
            if ( _player == null )
            {
                return;
            }

            // The session is taken on first play and kept until Stop or teardown. If another
            // session is playing it stays null, and playback runs without system controls.
            if ( _mediaSession == null )
            {
                _mediaSession = await MediaSession.TryGetSessionAsync();
                if ( _mediaSession != null )
                {
                    _mediaSession.Delegate = this;
                }
            }

            // Playing again restarts from 0: pause, rewind, then start.
            if ( IsPlaying )
            {
                Pause();
                Seek( 0 );
            }

            IsFinished = false;

            _player.Start();
            OnPropertyChanged( nameof( IsPlaying ) );

            UpdateSession();
        }

        public void Stop()
        {
            if ( IsPlaying )
            {
                Pause();
            }

            // Rewinds even when already paused, so Stop always returns to 0.
            Seek( 0 );

            IsFinished = true;

            // Releasing the session lets another player claim it; the next PlayAsync asks again.
            if ( _mediaSession != null )
            {
                _mediaSession.Dispose();
                _mediaSession = null;
            }
        }

        public void Pause()
        {
            _player?.Pause();
            OnPropertyChanged( nameof( IsPlaying ) );

            UpdateSession();
        }

        public void Seek( double position )
        {
            if ( CanSeek )
            {
                // Seconds to milliseconds, truncated: 12.3456 becomes 12345.
                _player?.SeekTo( ( int ) ( position * 1000 ) );
            }

            OnPropertyChanged( nameof( CurrentPosition ) );

            UpdateSession();
        }

        /// <summary>
        /// Clamps to 0..1, e.g. -0.2 becomes 0 and 1.5 becomes 1, with both channels at the same
        /// level.
        /// </summary>
        private void SetVolume( double volume )
        {
            volume = Math.Max( 0, volume );
            volume = Math.Min( 1, volume );

            _player?.SetVolume( ( float ) volume, ( float ) volume );
            OnPropertyChanged( nameof( Volume ) );
        }

        private async Task RetrieveMetadataAsync( string url )
        {
            var metadata = new MediaMetadata();

            using ( var retriever = new MediaMetadataRetriever() )
            {
                // Values containing "://" go through the overload that takes request headers, here
                // an empty set; plain file paths use the simple one.
                if ( url.Contains( @"://" ) )
                {
                    retriever.SetDataSource( url, new System.Collections.Generic.Dictionary<string, string>() );
                }
                else
                {
                    retriever.SetDataSource( url );
                }

                metadata.Title = retriever.ExtractMetadata( global::Android.Media.MetadataKey.Title );
                metadata.Artist = retriever.ExtractMetadata( global::Android.Media.MetadataKey.Artist );
                metadata.Album = retriever.ExtractMetadata( global::Android.Media.MetadataKey.Album );

                var embeddedPicture = retriever.GetEmbeddedPicture();
                if ( embeddedPicture != null && embeddedPicture.Length > 0 )
                {
                    var bitmap = await BitmapFactory.DecodeByteArrayAsync( embeddedPicture, 0, embeddedPicture.Length );
                    if ( bitmap != null )
                    {
                        metadata.CoverArtwork = new PlatformMediaSessionArtwork( bitmap );
                    }
                }

                // Assigned only after every field is read, so a throw above keeps the previous
                // metadata.
                _mediaMetadata = metadata;
            }
        }

        private void UpdateSession()
        {
            _mediaMetadata.IsPlaying = IsPlaying;
            // Not awaited; an inactive session ignores the update.
            _mediaSession?.UpdateMetadataAsync( _mediaMetadata );
        }

        private void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
        }

        void IMediaSessionDelegate.Play()
        {
            // The task is discarded so system delegate calls return at once.
            _ = PlayAsync();
        }

        void IMediaSessionDelegate.Pause()
        {
            Pause();
        }

        void IMediaSessionDelegate.Stop()
        {
            Stop();
        }

        void IMediaSessionDelegate.SetVolume( double volume )
        {
            SetVolume( volume );
        }

        /// <summary>
        /// Stop runs first, rewinding, marking finished and releasing the session, so PlaybackEnded
        /// handlers see a finished player.
        /// </summary>
        private void OnPlaybackEnded( object sender, EventArgs e )
        {
            Stop();
            PlaybackEnded?.Invoke( this, EventArgs.Empty );
        }
    }

    internal class PlatformMediaSessionArtwork : MediaSessionArtwork
    {
        public Bitmap Bitmap { get; }

        public PlatformMediaSessionArtwork( Bitmap bitmap )
        {
            Bitmap = bitmap;
        }
    }
}
