using System;

using Android.Content;
using Android.Database;
using Android.Media;
using Android.OS;
using Android.Provider;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// Keep track of volume.
    /// </summary>
    public class AudioVolumeObserver : IDisposable
    {
        /// <summary>
        /// Watches system settings changes, which volume key presses trigger, and reports the music
        /// stream volume as a value from 0 to 1.
        /// </summary>
        private class AudioVolumeContentObserver : ContentObserver
        {
            private readonly AudioManager _audioManager;
            private int _lastVolume;
            private readonly Action<float> _volumeChanged;

            public AudioVolumeContentObserver( AudioManager audioManager, Action<float> volumeChanged ) : base( new Handler( Looper.MainLooper ) )
            {
                _audioManager = audioManager;
                // _lastVolume holds the last level seen, so every change away from it is
                // reported. OnVolumeChanged drops values that have not changed.
                _lastVolume = audioManager.GetStreamVolume( Android.Media.Stream.Music );
                _volumeChanged = volumeChanged;
            }

            public override void OnChange( bool selfChange )
            {
                int maxVolume = _audioManager.GetStreamMaxVolume( Android.Media.Stream.Music );
                int volume = _audioManager.GetStreamVolume( Android.Media.Stream.Music );

                if ( volume != _lastVolume )
                {
                    _lastVolume = volume;
                    // The value is a fraction of the stream maximum; for example, 7 of 15 gives
                    // about 0.467.
                    _volumeChanged( (float)volume / (float)maxVolume );
                }
            }
        }

        private readonly Context _context;
        private readonly AudioManager _audioManager;
        private AudioVolumeContentObserver _contentObserver;
        private float _volume;

        /// <summary>
        /// Occurs when the volume changed.
        /// </summary>
        public event EventHandler VolumeChanged;

        /// <summary>
        /// Gets or sets the volume on a scale of 0 to 1.
        /// </summary>
        public float Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                // Setting the same value again does nothing, so the observer's own change does not
                // loop back into another SetStreamVolume call.
                if ( _volume != value )
                {
                    _volume = value;

                    int maxVolume = _audioManager.GetStreamMaxVolume( Android.Media.Stream.Music );

                    // The fraction is rounded to the nearest volume step; for example, 0.5 × 15 =
                    // 7.5 rounds to 8 with the default banker's rounding. A flags value of 0 shows
                    // no system volume UI.
                    _audioManager.SetStreamVolume( Android.Media.Stream.Music, ( int ) Math.Round( maxVolume * value ), 0 );
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudioVolumeObserver"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public AudioVolumeObserver( Context context )
        {
            _context = context;

            _audioManager = ( AudioManager ) context.GetSystemService( Context.AudioService );
            _volume = ( float ) _audioManager.GetStreamVolume( Android.Media.Stream.Music ) / ( float ) _audioManager.GetStreamMaxVolume( Android.Media.Stream.Music );

            _contentObserver = new AudioVolumeContentObserver( _audioManager, OnVolumeChanged );
            // Volume changes are written as system settings, so observing the settings URI and its
            // descendants is how volume changes are detected.
            _context.ContentResolver.RegisterContentObserver( Settings.System.ContentUri, true, _contentObserver );
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            // The observer must be unregistered, because the content resolver keeps it, and this
            // object through its callback, alive otherwise.
            if ( _audioManager != null )
            {
                _context.ContentResolver.UnregisterContentObserver( _contentObserver );
                _contentObserver = null;
            }
        }

        /// <summary>
        /// Called when [volume changed].
        /// </summary>
        /// <param name="volume">The volume.</param>
        private void OnVolumeChanged( float volume )
        {
            if ( volume != Volume )
            {
                // The field is written directly instead of through the setter, so a change
                // reported by the system is not pushed back to the AudioManager.
                _volume = volume;

                VolumeChanged?.Invoke( this, EventArgs.Empty );
            }
        }
    }
}
