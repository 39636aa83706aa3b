using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
#if ANDROID
using Android.App;
using Android.Content.PM;
using Android.Runtime;

using Microsoft.Maui.Controls.Compatibility.Platform.Android;
#endif
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.LifecycleEvents;

#if ANDROID
using ExoPlayer = Google.Android.Exoplayer2;

using Rock.Common.Mobile.Fluid.Tags;
#endif
using IxroVo.Cms;
#if ANDROID
using IxroVo.Droid.Media;
using Android.Content;
using Android.Graphics;
using Android.Views;

using Application = Android.App.Application;
using IxroVo.Droid;
using Android.Media;
#endif
using Microsoft.Identity.Client;

namespace IxroVo
{
    public static class XamlExtensions
    {
        /// <summary>
        /// Wraps Xaml content in an outer tag while registering the required XML
        /// namespaces. This allows the content to be processed by the `LoadFromXaml`
        /// extension method.
        /// </summary>
        /// <param name="xaml">The XAML content to be processed.</param>
        /// <param name="tagName">The tag name of the outer tag to wrap the XAML with.</param>
        /// <returns>A string that represents the previous XAML wrapped in a tag.</returns>
        public static string WrapOuterXamlContent( this string xaml, string tagName = "ContentView" )
        {
            if ( xaml.IsNullOrWhiteSpace() )
            {
                return xaml;
            }

            // Replace the forms2014 namespace since Maui has a new namespace.
            // This doesn't always happen in the Lava shortcodes.
            if ( xaml.Contains( "http://xamarin.com/schemas/2014/forms" ) )
            {
                xaml = xaml.Replace( "http://xamarin.com/schemas/2014/forms", "http://schemas.microsoft.com/dotnet/2021/maui" );
            }

            // Replace the ios specific shortcut since Maui has a new tag.
            // This doesn't always happen in the Lava shortcodes.
            if ( xaml.Contains( "clr-namespace:Xamarin.Forms.PlatformConfiguration.iOSSpecific;assembly=Xamarin.Forms.Core" ) )
            {
                xaml = xaml.Replace( "clr-namespace:Xamarin.Forms.PlatformConfiguration.iOSSpecific;assembly=Xamarin.Forms.Core", "clr-namespace:Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;assembly=Microsoft.Maui.Controls" );
            }

            if ( xaml.Contains( "http://xamarin.com/schemas/2020/toolkit" ) )
            {
                xaml = ReplaceTouchEffect( xaml );
                xaml = xaml.Replace( "http://xamarin.com/schemas/2020/toolkit", "http://schemas.microsoft.com/dotnet/2022/maui/toolkit" );
            }

            var context = new XmlParserContext( null, new XmlNamespaceManager( new NameTable() ), null, XmlSpace.Default );
            context.NamespaceManager.AddNamespace( string.Empty, "http://schemas.microsoft.com/dotnet/2021/maui" );
            context.NamespaceManager.AddNamespace( "x", "http://schemas.microsoft.com/winfx/2009/xaml" );
            context.NamespaceManager.AddNamespace( "Rock", "clr-namespace:IxroVo.Cms;assembly=IxroVo" );
            context.NamespaceManager.AddNamespace( "Common", "clr-namespace:Rock.Common.Mobile;assembly=Rock.Common.Mobile" );

            using ( var textReader = new StringReader( xaml ) )
            {
                using ( var xmlReader = XmlReader.Create( textReader, null, context ) )
                {
                    using ( var stringWriter = new Utf8StringWriter() )
                    {
                        // Copy everything to the XmlWriter and close the Xml tag.
                        using ( var xmlWriter = XmlWriter.Create( stringWriter ) )
                        {
                            // Add the ContentView tag.
                            xmlWriter.WriteStartElement( tagName, "http://schemas.microsoft.com/dotnet/2021/maui" );
                            xmlWriter.WriteAttributeString( "xmlns", "x", null, "http://schemas.microsoft.com/winfx/2009/xaml" );
                            xmlWriter.WriteAttributeString( "xmlns", "Rock", null, "clr-namespace:IxroVo.Cms;assembly=IxroVo" );
                            xmlWriter.WriteAttributeString( "xmlns", "Common", null, "clr-namespace:Rock.Common.Mobile;assembly=Rock.Common.Mobile" );

                            xmlReader.Read();
                            xmlReader.MoveToContent();

                            bool foundContainer = false;

                            if ( xmlReader.LocalName == tagName && xmlReader.HasAttributes )
                            {
                                // Copy the root attributes.
                                foundContainer = true;

                                xmlReader.MoveToFirstAttribute();
                                do
                                {
                                    // Ignore the xmlns attribute, and the prefixed ones already written.
                                    if ( xmlReader.LocalName == "xmlns" )
                                    {
                                        continue;
                                    }
                                    else if ( xmlReader.Prefix == "xmlns" && ( xmlReader.LocalName == "x" || xmlReader.LocalName == "Rock" || xmlReader.LocalName == "Common" ) )
                                    {
                                        continue;
                                    }

                                    xmlWriter.WriteStartAttribute( xmlReader.Prefix, xmlReader.LocalName, null );
                                    if ( xmlReader.NodeType == XmlNodeType.EntityReference )
                                    {
                                        xmlWriter.WriteEntityRef( xmlReader.Name );
                                    }
                                    else
                                    {
                                        xmlWriter.WriteString( xmlReader.Value );
                                    }
                                    xmlWriter.WriteEndAttribute();
                                } while ( xmlReader.MoveToNextAttribute() );

                                xmlReader.Read();
                                while ( !xmlReader.IsStartElement() )
                                {
                                    if ( !xmlReader.Read() )
                                    {
                                        break;
                                    }
                                }
                            }

                            do
                            {
                                xmlWriter.WriteNode( xmlReader, false );
                            } while ( xmlReader.Read() );

                            if ( !foundContainer )
                                xmlWriter.WriteFullEndElement();

                            xmlWriter.Close();

                            return stringWriter.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wrap inner xaml content in a tag if the content is not already
        /// wrapped.
        /// </summary>
        /// <param name="xaml">The XAML content to be wrapped.</param>
        /// <param name="tagName">The name of the wrapping tag.</param>
        /// <param name="wrapper">The function that wraps the content.</param>
        /// <returns>A string that represents the new XAML.</returns>
        public static string WrapInnerXamlContent( this string xaml, string tagName, Func<string, string> wrapper )
        {
            if ( xaml.IsNullOrWhiteSpace() )
            {
                return xaml;
            }

            xaml = xaml.TrimStart();

            // Check to see if it's already wrapped.
            if ( xaml.StartsWith( "<" + tagName ) || xaml.StartsWith( "<?xml" ) )
                return xaml;

            return wrapper( xaml );
        }

        /// <summary>
        /// Wraps and loads the provided Xaml content. This will be wrapped with the rock and common namespaces and loaded into a ContentView.
        /// </summary>
        /// <param name="xaml">The xaml to be loaded.</param>
        /// <returns>The loaded view, or a view describing the problem.</returns>
        public static Microsoft.Maui.Controls.ContentView WrapAndLoadFromXaml( this Microsoft.Maui.Controls.ContentView view, string xaml )
        {
            if ( xaml.IsNullOrWhiteSpace() )
            {
                return new Microsoft.Maui.Controls.ContentView
                {
                    Content = new NotificationBox
                    {
                        NotificationType = IxroVo.Cms.NotificationType.Warning,
                        Text = "Expected content was empty."
                    }
                };
            }

            try
            {
                var viewXaml = WrapOuterXamlContent( xaml, "ContentView" );
                return view.LoadFromXaml( viewXaml );
            }
            catch ( Exception ex )
            {
                var error = ex.GetNotificationBox( "An error occurred trying to display this content." );
                return new Microsoft.Maui.Controls.ContentView
                {
                    Content = error
                };
            }
        }

        public static string ReplaceTouchEffect( string xaml )
        {
            if ( xaml.Contains( "http://xamarin.com/schemas/2020/toolkit" ) )
            {
                var namespaceMatch = System.Text.RegularExpressions.Regex.Match( xaml, @"xmlns:(\w+)=""http://xamarin.com/schemas/2020/toolkit""" );
                if ( namespaceMatch.Success )
                {
                    var prefix = namespaceMatch.Groups[1].Value;
                    xaml = xaml.Replace( "http://xamarin.com/schemas/2020/toolkit", "http://schemas.microsoft.com/dotnet/2022/maui/toolkit" );
                    var oldTag = $"{prefix}:TouchEffect";
                    xaml = System.Text.RegularExpressions.Regex.Replace( xaml, oldTag, "Rock:TouchEffect" );
                }
            }

            return xaml;
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }

    public static class MauiProgram
    {
		public static MauiApp CreateMauiApp()
		{
			var builder = MauiApp.CreateBuilder();
			builder
				.UseMauiApp<App>()
				.ConfigureFonts( fonts =>
				{
                    fonts.AddFont( "OpenSans-Regular.ttf", "OpenSansRegular" );
                    fonts.AddFont( "OpenSans-Semibold.ttf", "OpenSansSemibold" );
                    fonts.AddFont( "materialdesignicons-webfont.ttf", "MaterialDesignIcons" );

                    // Overridding the icons for SharpnadoPaging.
                    fonts.AddFont( "fa-solid-900.ttf", "FontAwesome5Free-Solid" );
                    fonts.AddFont( "fa-regular-400.ttf", "FontAwesome5Free-Regular" );
                    fonts.AddFont( "fa-brands-400.ttf", "FontAwesome5Brands-Regular" );

                    // Add additional fonts from extension points.
                    foreach ( var font in AdditionalFontsHelper.AdditionalFonts ) {
                        fonts.AddFont( font );
                    }
                } )
                .ConfigureLifecycleEvents(events =>
            {
#if ANDROID
                    events.AddAndroid(platform => platform
                        .OnActivityResult((activity, rc, result, data) =>
                        {
                            // This is required for the authentication library to
                            // receive the response back in the app.
                            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(rc, result, data);
                        }));
#endif
                });

			AppContext.SetSwitch( "System.Net.Http.UseNativeHttpHandler", true );

			Microsoft.Maui.Handlers.LayoutHandler.Mapper.AppendToMapping( "IgnoreSafeArea", ( h, v ) =>
			{
				if (v is Microsoft.Maui.Controls.Layout layout)
				{
					layout.IgnoreSafeArea = true;
				}
			} );

			return builder.Build();
		}
	}

#if ANDROID
    [Application]
    public class MainApplication : Microsoft.Maui.MauiApplication
    {
        public MainApplication( IntPtr handle, JniHandleOwnership ownership )
            : base( handle, ownership )
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }

    [Activity( NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true )]
    [IntentFilter( new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "com.telrovio.church_app",
        DataHost = "auth0",
        DataPathPrefix = "/callback",
        AutoVerify = true )]
    [IntentFilter( new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataScheme = "com.telrovio.church_app",
		DataHost = "entra",
		DataPathPrefix = "/callback",
		AutoVerify = true )]
    public class WebAuthenticationCallbackActivity : Microsoft.Maui.Authentication.WebAuthenticatorCallbackActivity
    {
    }

    class AndroidUtils : IAndroidPlatformUtils
    {
        static AndroidUtils _androidUtils;
        public static AndroidUtils Current
        {
            get
            {
                if ( _androidUtils == null )
                    _androidUtils = new AndroidUtils();

                return _androidUtils;
            }
        }

        public void SetStatusBarColor( Microsoft.Maui.Graphics.Color color )
        {
            var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if ( currentActivity is Droid.MainActivity mainActivity )
            {
                mainActivity.SetStatusBarColor( color.ToAndroid() );
            }
            else
            {
                currentActivity.Window.SetStatusBarColor( color.ToAndroid() );
            }
        }

        public static Android.Graphics.NinePatch CreateFixedNinePatch( Android.Graphics.Bitmap bitmap, int top, int left, int bottom, int right )
        {
            var buffer = GetNinePatchByteBuffer( top, left, bottom, right );
            return new Android.Graphics.NinePatch( bitmap, buffer );
        }

		public static byte[] GetNinePatchByteBuffer( int top, int left, int bottom, int right )
		{
			var buffer = Java.Nio.ByteBuffer.AllocateDirect( 84 ).Order( Java.Nio.ByteOrder.NativeOrder() );

            var colorValue = 0x00000001;

			buffer.Put( ( sbyte ) 0x01 );
			buffer.Put( ( sbyte ) 0x02 );
			buffer.Put( ( sbyte ) 0x02 );
			buffer.Put( ( sbyte ) 0x09 );

			buffer.PutInt( 0 );
			buffer.PutInt( 0 );
			buffer.PutInt( 0 );
			buffer.PutInt( 0 );
			buffer.PutInt( 0 );
			buffer.PutInt( 0 );
			buffer.PutInt( 0 );

			buffer.PutInt( left );
			buffer.PutInt( right );
			buffer.PutInt( top );
			buffer.PutInt( bottom );

			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
            buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );
			buffer.PutInt( colorValue );

            var chunk = new byte[84];
			System.Runtime.InteropServices.Marshal.Copy( buffer.GetDirectBufferAddress(), chunk, 0, 84 );
            return chunk;
		}
	}

	class PlatformUtils : IPlatformUtils
    {
        static PlatformUtils _platformUtils;

        public PlatformUtils()
        {
            var darkMode = Microsoft.Maui.ApplicationModel.Platform.AppContext.Resources.Configuration.UiMode;
            var systemUiVisibility = (int?)Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.Window?.DecorView.SystemUiVisibility ?? 0;

            _darkMode = ( darkMode & Android.Content.Res.UiMode.NightYes ) == Android.Content.Res.UiMode.NightYes;
            _statusBarText = ( systemUiVisibility & ( int ) SystemUiFlags.LightStatusBar ) != 0 ? StatusBarStyle.Dark : StatusBarStyle.Light;
        }

        public event EventHandler DarkModeChanged;

        /// <summary>
        /// The the current state of dark mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if currently in dark mode; otherwise, <c>false</c>.
        /// </value>
        bool _darkMode;
        public bool DarkMode
        {
            get
            {
                return _darkMode;
            }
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
        /// Gets the scale to use for the font size in the application's current language and region.
        /// </summary>
        /// <value>
        /// The scale to use for the font size in the application's current language and region.
        /// </value>
        public double SystemFontScale => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.Resources.Configuration.FontScale;

        /// <summary>
        /// What the status bar should be rendered as.
        /// </summary>
        StatusBarStyle _statusBarText;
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

                    // Segregate out this code from the "Reset" method. This method
                    // can be called multiple times as the user navigates through the app
                    // and we should not reset the current Activity reference during those events.
                    UpdateStatusBarTextInternal( Microsoft.Maui.ApplicationModel.Platform.CurrentActivity );
                }
            }
        }

        public string DeviceIdentifier
        {
            get
            {
                return GetDeviceIdentifier();
            }
        }

        public bool CanOpenApplicationSettings => true;

        public string BundleIdOrPackageName => Application.Context.PackageName;

        #region Actions

        string GetDeviceIdentifier()
        {
            try
            {
                return Android.Provider.Settings.Secure.GetString(
                    Application.Context.ContentResolver,
                    Android.Provider.Settings.Secure.AndroidId );
            }
            catch
            {
                // Fall back to returning a random value and storing it locally.
                var prefs = Application.Context.GetSharedPreferences( "CoreApplication", Android.Content.FileCreationMode.Private );
                var id = prefs.GetString( "DeviceIdentifier", string.Empty );

                if ( id.IsNullOrWhiteSpace() )
                {
                    var prefsEditor = prefs.Edit();
                    id = System.Guid.NewGuid().ToString();
                    prefsEditor.PutString( "DeviceIdentifier", id );
                    prefsEditor.Commit();
                }
                return id;
            }
        }

        /// <summary>
        /// Gets the thumbnail image async. This can be a file path or URI.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        public Task<System.IO.Stream> GenerateThumbnailImageAsync( string url, TimeSpan offset )
        {
            using ( var frameRetriever = new MediaMetadataRetriever() )
            {
                frameRetriever.SetDataSource( url, new Dictionary<string, string>() );
                var data = frameRetriever.GetEmbeddedPicture();
                if ( data == null || data.Length == 0 )
                {
                    // Get the frame at the specified time and return it as a PNG
                    var bitmap = frameRetriever.GetFrameAtTime( ( long ) offset.TotalMilliseconds * 1000 );
                    if ( bitmap != null )
                    {
                        using ( var stream = new MemoryStream() )
                        {
                            bitmap.Compress( Bitmap.CompressFormat.Png, 0, stream );
                            data = stream.ToArray();
                            return Task.FromResult<Stream>( new MemoryStream( data ) );
                        }
                    }
                    else
                    {
                        throw new Exception( "Unable to get thumbnail." );
                    }
                }

                return Task.FromResult<Stream>( new MemoryStream( data ) );
            }
        }

        public bool HasRenderer( Microsoft.Maui.Controls.VisualElement element )
        {
            return element.Handler != null;
        }

        /// <summary>
        /// Track Custom Event
        /// </summary>
        /// <param name="name">Name of the event.</param>
        /// <param name="properties">The properties.</param>
        public void TrackEvent( string name, IDictionary<string, string> properties = null )
        {
        }

        /// <summary>
        /// Opens the application setting for this app.
        /// </summary>
        /// <returns>A <see cref="Task{TResult}"/> that represents the asynchronous operation.</returns>
        public Task<bool> OpenApplicationSettingsAsync()
        {
            var intent = new Android.Content.Intent( Android.Provider.Settings.ActionApplicationDetailsSettings );
            var uri = Android.Net.Uri.FromParts( "package", Application.Context.PackageName, null );
            intent.AddFlags( Android.Content.ActivityFlags.NewTask );
            intent.SetData( uri );
            Application.Context.StartActivity( intent );

            return Task.FromResult( true );
        }

        public IAudioPlayer NewAudioPlayer()
        {
            return new PlatformAudioPlayer();
        }

        public async Task<Media.IMediaSession> TryGetMediaSessionAsync()
        {
            return await MediaSession.TryGetSessionAsync();
        }

        /// <summary>
        /// Reset any state that this class may have (such as StatusBarColor)
        /// </summary>
        public void Reset()
        {
            _statusBarText = StatusBarStyle.Light;

            var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            var window = currentActivity.Window;

            // This flag could have been cleared previously by another platform.
            window.ClearFlags( WindowManagerFlags.TranslucentStatus );

            // Setup the window to draw the status bar background color instead
            // of having it drawn the view taking into account the system window's insets
            window.AddFlags( WindowManagerFlags.DrawsSystemBarBackgrounds );

            UpdateStatusBarTextInternal( currentActivity );
        }

        public async Task<bool> RequestPushPermissionAsync() {
            try {
                // Android 12 and below require the app always be registered for push
                // notifications, regardlesss of whether a we have a valid token or not.
                var firebaseMgr = IxroVo.Droid.Firebase.PushNotificationManager.Instance;
                firebaseMgr.RegisterForPushNotifications();

                // Get the push notification token.
                var pushToken = await firebaseMgr.GetTokenAsync();

                // Request permission to post push notifications (Android 13 or later).
                var postNotificationStatus = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<PostNotificationPermission>();
                var isAuthorized = postNotificationStatus == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted;

                AppState.Current.AppValues["core_NotificationsAreEnabled"] = isAuthorized;
                AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] = true;

                // Manually update the Rock profile's push notificaiton token.
                if ( Microsoft.Maui.Controls.Application.Current is App maui ) {
                    maui.UpdatePushNotificationToken( pushToken );
                }
                // Return a value indicating whether the permission to post notifications was granted.
                return isAuthorized;
            }
            catch ( Exception ) {
                return false;
            }
        }

        public async Task<string> GetPushTokenAsync() {
            var firebaseMgr = IxroVo.Droid.Firebase.PushNotificationManager.Instance;
            return await firebaseMgr.GetTokenAsync();
        }

        /// <summary>
        /// Adds the calendar event to the device's calendar application.
        /// </summary>
        /// <param name="calendarEvent">The event to add.</param>
        /// <returns></returns>
        public bool AddEventToCalendar(IxroVo.Utilities.CalendarEvent calendarEvent) {
            try {
                var calId = CalendarHelper.GetDefaultCalendarId();
                if (calId != null) {
                    return CalendarHelper.AddEventToCalendar(calendarEvent, calId) != null;
                }
                return false;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Gets the visible items in the list (when using a ListView).
        /// </summary>
        /// <param name="listView">The ListView.</param>
        /// <returns>A range representing the indicies of the first and last visible items.</returns>
        public (int Start, int End)? GetListViewVisibleItems( Microsoft.Maui.Controls.ListView listView ) {
            if ( listView.Handler is Microsoft.Maui.Controls.Handlers.Compatibility.ListViewRenderer listViewRenderer ) {
                var first = listViewRenderer.Control.FirstVisiblePosition;
                var last = listViewRenderer.Control.LastVisiblePosition;

                if ( first != -1 && last != -1 )
                    return (first, last);
            }
            return null;
        }

        public Task<Microsoft.Maui.Storage.FileResult> CapturePhotoAsync( Microsoft.Maui.Media.MediaPickerOptions options = null ) {
            return Microsoft.Maui.Media.MediaPicker.CapturePhotoAsync( options );
        }

        public void UpdateApplicationBadgeCount(int count) {
            // Android has no such thing, move along.
            return;
        }

        public async Task<string> DownloadPass( string uri ) {
            if ( uri.IsNullOrWhiteSpace() ) {
                return "There was no URL provided.";
            }

            // Open the pass in the external browser.
            await new IxroVo.Commands.OpenExternalBrowserCommand().ExecuteAsync( uri );
            return string.Empty;
        }

        #endregion

        #region Internal Actions

        internal void UpdateStatusBarTextInternal( Android.App.Activity activity )
        {
            var window = activity.Window;
            var visibility = ( int ) window.DecorView.SystemUiVisibility;

            window.ClearFlags( WindowManagerFlags.TranslucentStatus );

            // Setup the window to draw the status bar background color instead
            // of having it drawn the view taking into account the system window's insets
            window.AddFlags( WindowManagerFlags.DrawsSystemBarBackgrounds );

            if ( _statusBarText == StatusBarStyle.Dark )
            {
                // Apply the dark colored statusbar (api 23+)
                visibility |= ( int ) SystemUiFlags.LightStatusBar;
            }
            else if ( _statusBarText == StatusBarStyle.Light )
            {
                visibility &= ~( int ) SystemUiFlags.LightStatusBar;
            }

            window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)visibility;
        }
        #endregion

        #region Support Methods

        public void ChangeServer()
        {
			var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
			var switcherView = new AppSwitcherApp();

            // Load any previous settings.
			var prefs = currentActivity.GetSharedPreferences( "DemoMode", Android.Content.FileCreationMode.Private );
			switcherView.Model.AppId = prefs.GetString( "DemoApplicationId", string.Empty );
			switcherView.Model.ApiUrl = prefs.GetString( "DemoApiUrl", string.Empty );
            switcherView.Model.ApiKey = prefs.GetString( "DemoApiKey", string.Empty );
			switcherView.LaunchAppClick += LaunchButton_Click;
			switcherView.ResetDataClick += ClearDataButton_Click;

			Microsoft.Maui.Controls.Application.Current.MainPage = switcherView;

			currentActivity.Window.SetStatusBarColor( new Android.Graphics.Color( 0x44, 0x44, 0x44 ) );
		}

		void LaunchButton_Click( object sender, EventArgs e )
		{
			var switcherView = ( AppSwitcherApp ) sender;

			// Make sure the data is good
			if ( !switcherView.Model.AppId.AsIntegerOrNull().HasValue || switcherView.Model.ApiUrl.IsNullOrWhiteSpace() || switcherView.Model.ApiKey.IsNullOrWhiteSpace() )
			{
				return;
			}

			// Save the values.
			var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
			var prefs = currentActivity.GetSharedPreferences( "DemoMode", Android.Content.FileCreationMode.Private );
			var prefEditor = prefs.Edit();
			prefEditor.PutString( "DemoApplicationId", switcherView.Model.AppId );
			prefEditor.PutString( "DemoApiUrl", switcherView.Model.ApiUrl );
			prefEditor.PutString( "DemoApiKey", switcherView.Model.ApiKey );
			prefEditor.Commit();

			// Now relaunch the device into demo mode, killing any existing app in the process.
			var intent = new Android.Content.Intent( Application.Context, typeof( SplashActivity ) );
			intent.PutExtra( "LoadFromDemo", true );
			currentActivity.StartActivity( intent );
			currentActivity.Finish();
		}

		void ClearDataButton_Click( object sender, EventArgs e )
		{
			Microsoft.Maui.Storage.Preferences.Clear();

			// Save this information so we can load it up again later. We save it to a different
			// prefs file that's not part of the Preferences API.
			var currentActivity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
			var prefs = currentActivity.GetSharedPreferences( "DemoMode", Android.Content.FileCreationMode.Private );
			var prefEditor = prefs.Edit();
			prefEditor.PutString( "LastLaunchHash", string.Empty );
			prefEditor.Commit();
		}

#endregion

		#region Static Properties

		public static PlatformUtils Current
		{
			get
			{
				if ( _platformUtils == null )
					_platformUtils = new PlatformUtils();

				return _platformUtils;
			}
		}

		internal static bool IsOfficialRockApp()
		{
			var id = Current.BundleIdOrPackageName;

			if ( id == "org.velvovik.ixrovo" || id == "org.velvovik.ixrovoalpha" )
			{
				return true;
			}

			return false;
		}

		#endregion
	}
#endif
}
