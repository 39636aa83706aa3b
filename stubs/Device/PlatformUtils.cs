// Stands in for the Android PlatformUtils and AndroidUtils (in MauiProgram.cs, built only for
// Android) on this machine: what the shared code asks of the platform, answered by the device
// services of this folder. There is no Android status bar here, so AndroidUtils.Current is null,
// as AndroidStatusBarColorBehavior expects off Android.

using System.ComponentModel;
using System.Diagnostics;
using IxroVo.Stubs.Device;
using IxroVo.Utilities;

namespace IxroVo
{
    /// <summary>
    /// The Android-only utilities: none on this machine.
    /// </summary>
    class AndroidUtils : IAndroidPlatformUtils
    {
        /// <summary>
        /// Gets the Android utilities: <c>null</c>, this is not Android.
        /// </summary>
        public static AndroidUtils Current => null;

        /// <summary>
        /// Sets the color of the status bar (there is none).
        /// </summary>
        public void SetStatusBarColor( Color color )
        {
        }
    }

    /// <summary>
    /// The platform utilities of this machine.
    /// </summary>
    class PlatformUtils : IPlatformUtils
    {
        static PlatformUtils _platformUtils;
        bool _darkMode;

        /// <summary>
        /// Occurs when the device switches between dark and light mode.
        /// </summary>
        public event EventHandler DarkModeChanged;

        /// <summary>
        /// Gets whether the device is in dark mode (it follows AppInfo's theme: light).
        /// </summary>
        public bool DarkMode
        {
            get => _darkMode;
            internal set
            {
                if ( _darkMode != value )
                {
                    _darkMode = value;
                    DarkModeChanged?.Invoke( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets the font scale of the device settings.
        /// </summary>
        public double SystemFontScale => 1.0;

        /// <summary>
        /// Gets or sets the color of the status bar text.
        /// </summary>
        public StatusBarStyle StatusBarText { get; set; } = StatusBarStyle.Light;

        /// <summary>
        /// Gets the identifier of this device: a GUID made once and kept in the preferences, as the
        /// Android fallback does.
        /// </summary>
        public string DeviceIdentifier
        {
            get
            {
                var id = Preferences.Get( "DeviceIdentifier", string.Empty, "CoreApplication" );
                if ( string.IsNullOrWhiteSpace( id ) )
                {
                    id = Guid.NewGuid().ToString();
                    Preferences.Set( "DeviceIdentifier", id, "CoreApplication" );
                }

                return id;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the application settings can be opened.
        /// </summary>
        public bool CanOpenApplicationSettings => true;

        /// <summary>
        /// Gets the package name of the application.
        /// </summary>
        public string BundleIdOrPackageName => AppInfo.PackageName;

        /// <summary>
        /// Gets the platform utilities.
        /// </summary>
        public static PlatformUtils Current => _platformUtils ??= new PlatformUtils { _darkMode = AppInfo.RequestedTheme == AppTheme.Dark };

        /// <summary>
        /// Makes a thumbnail of a video: this device has no video decoder, so it fails as Android does
        /// for a video without a frame.
        /// </summary>
        public Task<Stream> GenerateThumbnailImageAsync( string url, TimeSpan offset )
        {
            return Task.FromException<Stream>( new Exception( "Unable to get thumbnail." ) );
        }

        /// <summary>
        /// Opens the settings of the application.
        /// </summary>
        public Task<bool> OpenApplicationSettingsAsync()
        {
            AppInfo.ShowSettingsUI();
            return Task.FromResult( true );
        }

        /// <summary>
        /// Creates an audio player.
        /// </summary>
        public IAudioPlayer NewAudioPlayer()
        {
            return new DeviceAudioPlayer();
        }

        /// <summary>
        /// Resets the status bar text, as on Android.
        /// </summary>
        public void Reset()
        {
            StatusBarText = StatusBarStyle.Light;
        }

        /// <summary>
        /// Asks for push notifications: granted, as a user who allows the OS prompts does.
        /// </summary>
        public Task<bool> RequestPushPermissionAsync()
        {
            AppState.Current.AppValues["core_NotificationsAreEnabled"] = true;
            AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] = true;
            return Task.FromResult( true );
        }

        /// <summary>
        /// Gets the push token of this phone's push stand-in (the device host): made once per phone
        /// and kept in the phone's folder.
        /// </summary>
        public Task<string> GetPushTokenAsync()
        {
            var path = Path.Combine( Path.GetDirectoryName( FileSystem.AppDataDirectory ), "push-token" );
            if ( !File.Exists( path ) )
            {
                File.WriteAllText( path, Guid.NewGuid().ToString( "N" ) );
            }

            return Task.FromResult( File.ReadAllText( path ) );
        }

        /// <summary>
        /// Hands the event to the calendar app.
        /// </summary>
        public bool AddEventToCalendar( CalendarEvent calendarEvent )
        {
            DeviceServices.Open( "calendar", $"{calendarEvent.Title} {calendarEvent.StartDateTime:yyyy-MM-dd HH:mm} to {calendarEvent.EndDateTime:yyyy-MM-dd HH:mm} at {calendarEvent.Location}" );
            return true;
        }

        /// <summary>
        /// Gets the rows of a list on screen: the text screen shows every row.
        /// </summary>
        public (int Start, int End)? GetListViewVisibleItems( ListView listView )
        {
            var count = listView.ItemsSource?.Cast<object>().Count() ?? 0;
            return count > 0 ? (0, count - 1) : null;
        }

        /// <summary>
        /// Takes a photo with the camera.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync( MediaPickerOptions options = null )
        {
            return MediaPicker.CapturePhotoAsync( options );
        }

        /// <summary>
        /// Sets the number on the app icon (Android has none).
        /// </summary>
        public void UpdateApplicationBadgeCount( int count )
        {
        }

        /// <summary>
        /// Opens the pass in the external browser, as on Android.
        /// </summary>
        public async Task<string> DownloadPass( string uri )
        {
            if ( string.IsNullOrWhiteSpace( uri ) )
            {
                return "There was no URL provided.";
            }

            await new IxroVo.Commands.OpenExternalBrowserCommand().ExecuteAsync( uri );
            return string.Empty;
        }

        /// <summary>
        /// Whether this is the maker's own app.
        /// </summary>
        internal static bool IsOfficialRockApp()
        {
            var id = Current.BundleIdOrPackageName;
            return id == "org.velvovik.ixrovo" || id == "org.velvovik.ixrovoalpha";
        }
    }

    /// <summary>
    /// The phone's speaker: nothing sounds here. The player fetches the audio, takes its length
    /// (WAV header, else 128 kbit/s), plays it by the clock and prints what it plays.
    /// </summary>
    sealed class DeviceAudioPlayer : IAudioPlayer
    {
        readonly Stopwatch _clock = new Stopwatch();
        Uri _uri;

        /// <summary>
        /// Occurs when IsPlaying changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets whether audio is playing.
        /// </summary>
        public bool IsPlaying => _clock.IsRunning && !IsFinished;

        /// <summary>
        /// Gets the length of the loaded audio in seconds.
        /// </summary>
        public double Duration { get; private set; }

        /// <summary>
        /// Gets the position in seconds.
        /// </summary>
        public double CurrentPosition => Math.Min( _clock.Elapsed.TotalSeconds, Duration );

        /// <summary>
        /// Gets whether the audio has played to its end.
        /// </summary>
        public bool IsFinished => Duration > 0 && _clock.Elapsed.TotalSeconds >= Duration;

        /// <summary>
        /// Loads the audio at the address.
        /// </summary>
        public async Task<bool> LoadAsync( Uri audioUri )
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync( audioUri );
            var wave = bytes.Length > 44 && System.Text.Encoding.ASCII.GetString( bytes, 8, 4 ) == "WAVE";

            Duration = wave ? ( bytes.Length - 44 ) / ( double ) BitConverter.ToInt32( bytes, 28 ) : bytes.Length / 16000.0;
            _uri = audioUri;
            _clock.Reset();
            return true;
        }

        /// <summary>
        /// Starts playing.
        /// </summary>
        public Task PlayAsync()
        {
            DeviceServices.Open( "audio", $"play {_uri} from {CurrentPosition:0} s of {Duration:0} s" );
            _clock.Start();
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( nameof( IsPlaying ) ) );
            return Task.CompletedTask;
        }

        /// <summary>
        /// Pauses playing.
        /// </summary>
        public void Pause()
        {
            _clock.Stop();
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( nameof( IsPlaying ) ) );
        }

        /// <summary>
        /// Stops the clock.
        /// </summary>
        public void Dispose()
        {
            _clock.Stop();
        }
    }
}
