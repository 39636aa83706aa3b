using IxroVo.Utilities;

namespace IxroVo
{
    /// <summary>
    /// What the shared code asks of the platform the application runs on.
    /// </summary>
    public interface IPlatformUtils
    {
        /// <summary>
        /// Occurs when the device switches between dark and light mode.
        /// </summary>
        event EventHandler DarkModeChanged;

        /// <summary>
        /// Gets a value indicating whether the device is in dark mode.
        /// </summary>
        bool DarkMode { get; }

        /// <summary>
        /// Gets the font scale the person chose in the device settings.
        /// </summary>
        double SystemFontScale { get; }

        /// <summary>
        /// Gets or sets the color of the status bar text.
        /// </summary>
        StatusBarStyle StatusBarText { get; set; }

        /// <summary>
        /// Gets the identifier of this device.
        /// </summary>
        string DeviceIdentifier { get; }

        /// <summary>
        /// Gets a value indicating whether the application settings can be opened.
        /// </summary>
        bool CanOpenApplicationSettings { get; }

        /// <summary>
        /// Gets the bundle identifier or package name of the application.
        /// </summary>
        string BundleIdOrPackageName { get; }

        /// <summary>
        /// Makes a thumbnail image of a video.
        /// </summary>
        /// <param name="url">The address of the video.</param>
        /// <param name="offset">The point of the video the thumbnail shows.</param>
        /// <returns>The image, or <c>null</c>.</returns>
        Task<Stream> GenerateThumbnailImageAsync( string url, TimeSpan offset );

        /// <summary>
        /// Opens the settings of the application.
        /// </summary>
        /// <returns><c>true</c> if the settings were opened.</returns>
        Task<bool> OpenApplicationSettingsAsync();

        /// <summary>
        /// Creates an audio player.
        /// </summary>
        /// <returns>The player.</returns>
        IAudioPlayer NewAudioPlayer();

        /// <summary>
        /// Resets what the platform keeps between application starts.
        /// </summary>
        void Reset();

        /// <summary>
        /// Asks the person to allow push notifications.
        /// </summary>
        /// <returns><c>true</c> if they are allowed.</returns>
        Task<bool> RequestPushPermissionAsync();

        /// <summary>
        /// Gets the token push notifications are sent to.
        /// </summary>
        /// <returns>The token, or <c>null</c>.</returns>
        Task<string> GetPushTokenAsync();

        /// <summary>
        /// Adds an event to the device calendar.
        /// </summary>
        /// <param name="calendarEvent">The event.</param>
        /// <returns><c>true</c> if it was added.</returns>
        bool AddEventToCalendar( CalendarEvent calendarEvent );

        /// <summary>
        /// Gets the first and last rows of a list that are on screen.
        /// </summary>
        /// <param name="listView">The list.</param>
        /// <returns>The rows, or <c>null</c> when unknown.</returns>
        (int Start, int End)? GetListViewVisibleItems( ListView listView );

        /// <summary>
        /// Takes a photo with the camera.
        /// </summary>
        /// <param name="options">The options of the picker.</param>
        /// <returns>The photo, or <c>null</c>.</returns>
        Task<FileResult> CapturePhotoAsync( MediaPickerOptions options = null );

        /// <summary>
        /// Sets the number shown on the application icon.
        /// </summary>
        /// <param name="count">The number.</param>
        void UpdateApplicationBadgeCount( int count );

        /// <summary>
        /// Downloads a wallet pass and hands it to the device.
        /// </summary>
        /// <param name="uri">The address of the pass.</param>
        /// <returns>A message for the person, or <c>null</c>.</returns>
        Task<string> DownloadPass( string uri );
    }
}
