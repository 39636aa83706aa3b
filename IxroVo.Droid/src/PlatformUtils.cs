using Android.Content;
using Android.OS;
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Provider;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using System.Collections.Generic;
using Rg.Plugins.Popup;
using IxroVo.Droid.Media;
using AndroidX.Core.App;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using IxroVo.Commands;
using IxroVo.Security;
using Rock.Common.Mobile.Enums;
using IxroVo.Media;

[assembly: global::Xamarin.Forms.Dependency( typeof( IxroVo.Droid.PlatformUtils ) )]
namespace IxroVo.Droid
{
    /// <summary>
    /// Class PlatformUtils.
    /// </summary>
    public class PlatformUtils : IPlatformUtils
    {
        private bool _darkMode;
        private StatusBarStyle _statusBarText;

        public PlatformUtils()
        {
            var uiMode = global::Xamarin.Essentials.Platform.AppContext.Resources.Configuration.UiMode;
            // SplashActivity.CurrentActivity must be set before the first DependencyService
            // lookup, or this line throws.
            int flags = ( int ) SplashActivity.CurrentActivity.Window.DecorView.SystemUiVisibility;

            _darkMode = ( ( int ) uiMode & ( int ) UiMode.NightYes ) == ( int ) UiMode.NightYes;
            _statusBarText = ( flags & ( int ) SystemUiFlags.LightStatusBar ) != 0 ? StatusBarStyle.Dark : StatusBarStyle.Light;
        }

        /// <summary>
        /// Occurs when the dark mode setting has changed.
        /// </summary>
        public event EventHandler DarkModeChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the device is in dark mode.
        /// </summary>
        /// <value><c>true</c> if device is using dark mode; otherwise, <c>false</c>.</value>
        public bool DarkMode
        {
            get
            {
                return _darkMode;
            }
            internal set
            {
                // DarkModeChanged is raised only when the value actually changes.
                if ( _darkMode != value )
                {
                    _darkMode = value;

                    // Raise the event that we've changed.
                    DarkModeChanged?.Invoke( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Gets the size of the scale for text the user has selected in the device settings.
        /// </summary>
        /// <value>The size of the scale.</value>
        public double SystemFontScale
        {
            get
            {
                var currentActivity = Xamarin.Essentials.Platform.CurrentActivity;

                return currentActivity.Resources.Configuration.FontScale;
            }
        }

        /// <summary>
        /// Gets or sets the status bar text style (light or dark).
        /// </summary>
        /// <value>The status bar text.</value>
        public StatusBarStyle StatusBarText
        {
            get
            {
                return _statusBarText;
            }

            set
            {
                if ( _statusBarText != value )
                {
                    _statusBarText = value;
                    // The flags are reapplied only on a change, and always to the activity that is
                    // current at that moment.
                    UpdateStatusBarTextInternal( Xamarin.Essentials.Platform.CurrentActivity );
                }
            }
        }

        /// <summary>
        /// Gets the device identifier. This is raw device information that should
        /// never be exposed to the caller.
        /// </summary>
        public string DeviceIdentifier
        {
            get
            {
                try
                {
                    var context = Android.App.Application.Context;
                    // A null result is returned as is; only an exception switches to the stored
                    // fallback id.
                    return Settings.Secure.GetString( context.ContentResolver, Settings.Secure.AndroidId );
                }
                catch
                {
                    // Failsafe should we ever have an unknown driver, zerro, or save an empty ID.
                    // Let's generate one instead so we can use that.
                    var prefs = Android.App.Application.Context.GetSharedPreferences( "CoreApplication", FileCreationMode.Private );
                    string Id = prefs.GetString( "DeviceIdentifier", string.Empty );
                    if ( Id.IsNullOrWhiteSpace( ) )
                    {
                        var prefEditor = prefs.Edit( );
                        // The generated GUID is persisted, so later calls that also fail return
                        // the same id.
                        Id = Guid.NewGuid( ).ToString( );
                        prefEditor.PutString( "DeviceIdentifier", Id );
                        prefEditor.Commit( );
                    }

                    return Id;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the application can open the application
        /// settings for apps to allow the user to configure things like notifications.
        /// </summary>
        /// <value><c>true</c> if this instance can open application settings; otherwise, <c>false</c>.</value>
        public bool CanOpenApplicationSettings
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the bundle id or package name of the application.
        /// </summary>
        /// <value>The package name of the application.</value>
        public string BundleIdOrPackageName
        {
            get
            {
                return Android.App.Application.Context.PackageName;
            }
        }

        /// <summary>
        /// Generates the thumbnail for image asynchronous.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>Task&lt;Stream&gt;.</returns>
        /// <exception cref="Exception">Unable to get thumbnail.</exception>
        public Task<Stream> GenerateThumbnailImageAsync( string url, TimeSpan offset )
        {
            // Obtain the embedded picture for the video. If we ever get thumbnails that
            // are not the same as the video, we'll need our own code to parse the
            // mp4 looking for "embedded file attributes".
            using ( var mediaMetadataRetriever = new Android.Media.MediaMetadataRetriever( ) )
            {
                // An empty header dictionary is passed, so remote URLs are requested without extra
                // headers.
                mediaMetadataRetriever.SetDataSource( url, new Dictionary<string, string>( ) );

                // Get the video thumbnail.
                var data = mediaMetadataRetriever.GetEmbeddedPicture( );
                // An embedded picture is preferred, and an empty array counts the same as none.
                if ( data != null && data.Length > 0 )
                {
                    return Task.FromResult( ( Stream ) new MemoryStream( data ) );
                }

                // If no embedded visual data, generate a single visual frame at the defined offset.
                var frameAtTime = mediaMetadataRetriever.GetFrameAtTime( ( long ) offset.TotalMilliseconds * 1000 );
                // GetFrameAtTime takes microseconds. For example, 2.5 s becomes 2500 ms and then
                // 2,500,000; any fraction of a millisecond is dropped by the long cast before
                // scaling.
                if ( frameAtTime != null )
                {
                    using ( var stream = new MemoryStream( ) )
                    {
                        // PNG is lossless, so the quality argument of 0 has no effect.
                        frameAtTime.Compress( Android.Graphics.Bitmap.CompressFormat.Png, 0, stream );
                        data = stream.ToArray( );
                        // The bytes are copied into a new stream because the using block disposes
                        // the one written to.
                        return Task.FromResult( ( Stream ) new MemoryStream( data ) );
                    }
                }
            }

            // The method is not async, so this throws at the call rather than through the returned
            // task.
            throw new Exception( "Unable to get thumbnail." );
        }

        /// <summary>
        /// Determines whether the element has a platform renderer assigned.
        /// </summary>
        /// <param name="element">The visual element.</param>
        /// <returns><c>true</c> if the element has a platform renderer; otherwise, <c>false</c>.</returns>
        public bool HasRenderer( VisualElement element )
        {
            return Xamarin.Forms.Platform.Android.Platform.GetRenderer( element ) != null;
        }

        /// <summary>
        /// Track the number of events based on name.
        /// </summary>
        /// <param name="name">Name metric to track cout</param>
        /// <param name="properties">The properties.</param>
        public void TrackEvent( string name, IDictionary<string, string> properties = null )
        {
            // Analytics only runs when the secret is non-blank, and tracking failures are
            // swallowed so they never reach the caller.
            if ( "YOUR_APP_CENTER_SECRET".IsNotNullOrWhiteSpace( ) )
            {
                try
                {
                    Analytics.TrackEvent( name, properties );
                }
                catch ( Exception ) { }
            }
        }

        /// <summary>
        /// Pushes the fullscreen page asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>Task.</returns>
        public Task PushFullscreenPageAsync( Page page, bool animated = true )
        {
            return FullscreenPages.Instance.PushFullscreenPageAsync( page, animated );
        }

        /// <summary>
        /// Pops the fullscreen page asynchronous.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>Task.</returns>
        public Task PopFullscreenPageAsync( Page page, bool animated = true )
        {
            return FullscreenPages.Instance.PopFullscreenPageAsync( page, animated );
        }

        /// <summary>
        /// Opens the application settings asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public Task<bool> OpenApplicationSettingsAsync()
        {
            var intent = new Intent( "android.settings.APPLICATION_DETAILS_SETTINGS" );
            var uri = Android.Net.Uri.FromParts( "package", Android.App.Application.Context.PackageName, null );
            // NewTask is required when starting an activity from the application context rather
            // than from an activity.
            intent.AddFlags( ActivityFlags.NewTask );
            intent.SetData( uri );
            Android.App.Application.Context.StartActivity( intent );

            // The result is true whenever StartActivity returns; an exception from it propagates
            // to the caller.
            return Task.FromResult( true );
        }

        /// <summary>
        /// Gets a platform optimized audio player.
        /// </summary>
        /// <returns><see cref="IAudioPlayer"/>.</returns>
        public IAudioPlayer NewAudioPlayer()
        {
            return new PlatformAudioPlayer();
        }

        /// <summary>
        /// Gets the platform media session interface if available.
        /// For example, the Cast Session on Android.
        /// </summary>
        /// <returns></returns>
        public async Task<IMediaSession> TryGetMediaSessionAsync()
        {
            var session = await MediaSession.TryGetSessionAsync();

            return session;
        }

        /// <summary>
        /// Resets the platform specfific UI bits like status bar color.
        /// </summary>
        public void Reset()
        {
            // Reset always returns to the Dark style, and applies it even if that was already the
            // stored value.
            _statusBarText = StatusBarStyle.Dark;

            var currentActivity = Xamarin.Essentials.Platform.CurrentActivity;
            currentActivity.Window.ClearFlags( WindowManagerFlags.TranslucentStatus );
            currentActivity.Window.AddFlags( WindowManagerFlags.DrawsSystemBarBackgrounds );

            UpdateStatusBarTextInternal( currentActivity );
        }

        /// <summary>
        /// Requests the push permission asynchronous.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> RequestPushPermissionAsync()
        {
            try
            {
                Firebase.PushNotificationManager.Instance.RegisterForPushNotifications();
                // The token is requested only after registering. Any failure returns false and
                // skips the app value updates that follow it.
                string token = await Firebase.PushNotificationManager.Instance.GetTokenAsync();

                //
                // Check if notifications are enabled, and update settings.
                //
                var notificationManager = NotificationManagerCompat.From( Android.App.Application.Context );
                var isSystemEnabled = notificationManager.AreNotificationsEnabled();
                AppState.Current.AppValues["core_NotificationsAreEnabled"] = isSystemEnabled;

                //
                // Remember that we've requested push notification support.
                //
                AppState.Current.AppValues[ "core_PushNotificationHasBeenRequested" ] = true;

                //
                // Make sure the Shell does whatever it does to listen for push notifications.
                //
                App shell = Xamarin.Forms.Application.Current as App;
                if ( shell != null )
                {
                    shell.UpdatePushNotificationToken( token, false );
                }

                // The result is the system notification setting, not whether a token was obtained.
                return isSystemEnabled;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the push token.
        /// </summary>
        /// <returns>System.String.</returns>
        public Task<string> GetPushTokenAsync()
        {
            return Firebase.PushNotificationManager.Instance.GetTokenAsync();
        }

         /// <summary>
        /// Adds the specific calendar event to the device calendar.
        /// </summary>
        /// <param name="calendarEvent">The calendar event details.</param>
        public bool AddEventToCalendar(Utilities.CalendarEvent calendarEvent)
        {
            try
            {
                var calendarId = CalendarHelper.GetDefaultCalendarId();

                if (calendarId != null)
                {
                    // Success means the helper returned a non-null event.
                    return CalendarHelper.AddEventToCalendar(calendarEvent, calendarId) != null;
                }
                else
                {
                    return false;   // We don't hate the user enough to take them to the calendar in their phone settings.
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Using the built-in renderer get refence to the underlying visible indexes.
        /// </summary>
        /// <param name="listView">The list view.</param>
        /// <returns>Visible range of the listview.</returns>
        public (int firstItemIndex, int lastItemIndex)? GetListViewVisibleItems(ListView listView)
        {
            // Null is returned when the list has no Android ListViewRenderer, for example before
            // it is rendered.
            if (!(listView.GetRenderer() is ListViewRenderer listViewRenderer))
            {
                return null;
            }

            var firstItemIndex = listViewRenderer.Control.FirstVisiblePosition;
            var lastItemIndex = listViewRenderer.Control.LastVisiblePosition;

            // -1 means no position is currently shown, so no range is reported.
            if (firstItemIndex == -1 || lastItemIndex == -1)
            {
                return null;
            }

            return (firstItemIndex, lastItemIndex);
        }

        /// <summary>
        /// Captures the photo asynchronous.
        /// </summary>
        /// <param name="options">The media picker options.</param>
        /// <returns></returns>
        public Task<Xamarin.Essentials.FileResult> CapturePhotoAsync( Xamarin.Essentials.MediaPickerOptions options )
        {
            return Xamarin.Essentials.MediaPicker.CapturePhotoAsync( options );
        }

        /// <summary>
        /// Updates the application badge count, if supported.
        /// </summary>
        /// <param name="count">The badge number.</param>
        public void UpdateApplicationBadgeCount( int count )
        {
        }

        /// <summary>
        /// Gets an IAuthenticationProvider to handle platform specific authentication against
        /// a supported service.
        /// </summary>
        /// <param name="supportedProvider">THe service to get an IAuthenticationProvider for.</param>
        /// <returns>An authentication provider if the platform has support.</returns>
        /// <exception cref="System.ArgumentException">An supported platform provider was requested.</exception>
        public IAuthenticationProvider GetPlatformAuthenticationProvider( SupportedAuthenticationProvider supportedProvider )
        {
            var localSettings = LocalSettingService.GetCurrentSettings( );

            if ( supportedProvider == SupportedAuthenticationProvider.Auth0 )
            {
                return new Security.Auth0AuthenticationProvider( localSettings.Auth0ClientId, localSettings.Auth0ClientDomain );
            }
            else
            {
                // Auth0 is the only provider handled; any other value throws.
                throw new ArgumentException( "An supported platform provider was requested." );
            }
        }
        public async Task<string> DownloadPass(string uri)
        {
            if (uri.IsNullOrWhiteSpace())
            {
                // A non-empty return is a message for the user; an empty string means the URL was
                // handed to the browser.
                return "There was no URL provided.";
            }

            await new OpenExternalBrowserCommand().ExecuteAsync(uri);

            return string.Empty;
        }

        /// <summary>
        /// Updates the color of the status bar text to be either
        /// white (dark background) or black (light background). We store
        /// this information here since it cannot be determined easily and
        /// we need it for our popup pages.
        /// </summary>
        internal void UpdateStatusBarTextInternal(Activity activity)
        {
            var window = activity.Window;

            // The current flags are read first so every other visibility bit is written back
            // unchanged.
            int flags = ( int ) window.DecorView.SystemUiVisibility;

            window.ClearFlags( WindowManagerFlags.TranslucentStatus );
            window.AddFlags( WindowManagerFlags.DrawsSystemBarBackgrounds );

            // Dark sets LightStatusBar and Light clears it; any other style leaves that bit as it
            // was.
            if ( _statusBarText == StatusBarStyle.Dark )
            {
                flags |= ( int ) SystemUiFlags.LightStatusBar;
            }
            else if ( _statusBarText == StatusBarStyle.Light )
            {
                flags &= ~( int ) SystemUiFlags.LightStatusBar;
            }

            window.DecorView.SystemUiVisibility = ( StatusBarVisibility ) flags;
        }
    }
}
