using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Gms.Cast.Framework;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

using Mopups.Droid.Implementation;
using Mopups.Events;
using Mopups.Services;

using Rock.Common.Mobile.Enums;
using IxroVo.Droid.Firebase;
using IxroVo.Droid.Media;
using IxroVo.Models;
using IxroVo.UI.Views;
using Rock.Utility;

using AlertDialog = Android.App.AlertDialog;
using AndroidApplication = Android.App.Application;
using AView = Android.Views.View;
using Color = Android.Graphics.Color;
using MauiApp = Microsoft.Maui.Controls.Application;

namespace IxroVo.Droid
{
    /// <summary>
    /// SingleTask with the listed config changes keeps one instance and handles rotation, dark mode
    /// and font scale changes without recreating the activity.
    /// </summary>
    [Activity(Label = "Cedar Grove", MainLauncher = false, Exported = true, Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.FontScale, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { "IxroVo.Main" }, Categories = new[] { "android.intent.category.DEFAULT" })]

    public class MainActivity : MauiAppCompatActivity
    {
        // Firebase is only initialized when the application ID and sender ID are non-blank.
        private const string PushApplicationId = "YOUR_FIREBASE_APPLICATION_ID";

        private const string PushSenderId = "YOUR_FIREBASE_SENDER_ID";

        private const string PushProjectId = "YOUR_FIREBASE_PROJECT_ID";

        private const string PushApiKey = "YOUR_FIREBASE_API_KEY";

        Widgets.RootContentLayout _layout;

        private bool _popupInitialized;

        Intent _mediaPlayerServiceIntent;

        MediaPlayerServiceConnection _mediaPlayerServiceConnection;

        private bool _firebaseInitialized = false;

        Configuration _lastConfiguration;

        private bool _appInitialized;

        private string _deepLink;

        private Color? _cachedStatusBarColor;

        // Handlers are kept in insertion order; only the most recently added one is asked on back
        // press.
        private readonly List<IOnBackPressed> _backButtonHandlers = new List<IOnBackPressed>();

        // A stack, so nested popups restore the UI visibility flags in reverse order.
        private readonly Stack<StatusBarVisibility> _popupOriginalUiVisibility = new Stack<StatusBarVisibility>();

        public static MediaPlayerService ActiveMediaPlayerService { get; private set; }

        public FrameLayout RootLayout => _layout;

        protected override void OnCreate( Bundle savedInstanceState )
        {
            // Cleared first, so any SetContentView called during base.OnCreate builds the layout
            // with its splash still shown.
            _appInitialized = false;

            Platform.Init( this, savedInstanceState );

            // In demo mode a forced switch changes the server and skips all other setup.
            if ( AppConfig.IsDemoMode )
            {
                if ( Intent.Extras?.GetBoolean( "ForceAppSwitch" ) == true )
                {
                    PlatformUtils.Current.ChangeServer();
                    base.OnCreate( savedInstanceState );
                    return;
                }
            }

            // With no app state, the launch path is handed to the splash activity, which finishes
            // this one.
            if ( AppState.Current == null )
            {
                base.OnCreate( savedInstanceState );
                StartSplashActivity();
                return;
            }

            if ( AppStateIsCorrupt() && AppConfig.IsDemoMode )
            {
                PlatformUtils.Current.ChangeServer();
                base.OnCreate( savedInstanceState );  
                return;
            }

            // base.OnCreate must come before _layout is used, because SetContentView is what
            // creates _layout.
            base.OnCreate( savedInstanceState );

            if (PushApplicationId.IsNotNullOrWhiteSpace() && PushSenderId.IsNotNullOrWhiteSpace()) {
                try
                {
                    // Any failure is swallowed, and _firebaseInitialized stays false, so OnStart
                    // and OnNewIntent skip push handling.
                    InitializeFirebase();
                }
                catch
                {
                    // Push notifications are optional, continue without them.
                }
            }

            _layout.Post( () =>
            {
                _layout.HideSplash();
            } );

            // Popup event handlers are subscribed before any popup can open, so visibility flags
            // are saved on push.
            InitializePopup();

            InitializeMedia();

            try
            {
                CastContext.GetSharedInstance( this );
            }
            catch ( Exception ex ) 
            {
                // Setting it up the media playing as a class var seemed to create a crash on load
                // where it calls this before the main app did, and sets up the Cast Context somehow
                // using the media player setting.
                System.Diagnostics.Debug.Print( ex.Message );
            }

            // Reset orientation to its locked orientation.
            ResetOrientation();

            // Lets content draw behind the status and navigation bars, with the layout kept stable
            // while they show or hide.
            Window.DecorView.SystemUiVisibility |= ( StatusBarVisibility ) ( ( int ) SystemUiFlags.LayoutStable | ( int ) SystemUiFlags.LayoutHideNavigation | ( int ) SystemUiFlags.LayoutFullscreen );

            // Start the app.
            PlatformUtils.Current.UpdateStatusBarTextInternal( this );

            // Both commands are created on each OnCreate, replacing any earlier ones that captured
            // an older activity.
            AppState.Current.ReloadApplicationCommand = new Command( ReloadApplication );
            AppState.Current.ChangeServerCommand = new Command( () =>
            {
                PlatformUtils.Current.ChangeServer();

                // This is needed for the demo app only.
                // Hide the splash screen so the app can prompt for the server again.
                _layout.Post( () =>
                {
                    _layout.HideSplash();
                } );
            } );


            // If provided deep link from initial app launch, save it and we'll
            // call it later (onResume) to avoid losing it due to keyboard
            // Android 10 popup issues.
            if ( this.Intent.GetStringExtra( "_deepLinkUrl" ).IsNotNullOrWhiteSpace() )
            {
                // Stored instead of sent, and dispatched in OnResume.
                _deepLink = this.Intent.GetStringExtra( "_deepLinkUrl" );
            }

            _layout.Post( () =>
            {
                _layout.HideSplash();
            } );

            // Set last, so a layout created after this point starts without the splash.
            _appInitialized = true;
        }

        protected override void OnDestroy()
        {
            // Unbinds only when a bind succeeded, since a failed bind clears the connection to
            // null.
            if ( _mediaPlayerServiceConnection != null )
            {
                UnbindService( _mediaPlayerServiceConnection );
                _mediaPlayerServiceConnection = null;
                _mediaPlayerServiceIntent = null;
            }

            if ( _popupInitialized )
            {
                MopupService.Instance.Pushing -= Popup_Pushing;
                MopupService.Instance.Popping -= Popup_Popping;
                _popupInitialized = false;
            }

            base.OnDestroy();
        }

        protected override void OnNewIntent( Intent intent )
        {
            if (_firebaseInitialized)
            {
                // Firebase must be initialized first; a new intent may carry notification data
                // while the activity is already running under SingleTask.
                PushNotificationManager.ProcessIntent( this, intent, true );
            }

            base.OnNewIntent( intent );

            if ( intent.GetStringExtra( "_deepLinkUrl" ).IsNotNullOrWhiteSpace() )
            {
                // Stored for OnResume, which runs after OnNewIntent when the activity comes back.
                _deepLink = intent.GetStringExtra( "_deepLinkUrl" );
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
         
            // When Firebase failed or was skipped, no token or intent processing happens.
            if (!_firebaseInitialized)
            {
                return;
            }

            // Only do this if we have valid settings for the Push Notification Token Updates
            if ( PushApplicationId.IsNotNullOrWhiteSpace() && PushSenderId.IsNotNullOrWhiteSpace() )
            {
                var localSettings = LocalSettingService.GetCurrentSettings();
                var sharedPrefs = AndroidApplication.Context.GetSharedPreferences( "CoreApplication", FileCreationMode.Private );
                // The saved value is compared with the server setting; a different value forces a
                // fresh registration.
                var lastTokenUpdateValue = sharedPrefs.GetString( "LastPushTokenUpdateValue", string.Empty );

                // Re-registration needs a current token and a non-blank update value that differs
                // from the last one stored.
                if ( PushNotificationManager.Instance.Token.IsNotNullOrWhiteSpace() &&
                     localSettings.PushTokenUpdateValue.IsNotNullOrWhiteSpace() &&
                    localSettings.PushTokenUpdateValue != lastTokenUpdateValue )
                {
                    // Update the token, which will trigger a new registration with RMS.
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( async () =>
                    {
                        // Unregister for notifications
                        await PushNotificationManager.Instance.UnregisterForPushNotifications();

                        // Wait a couple seconds
                        await Task.Delay( 2000 );

                        // Re-register
                        PushNotificationManager.Instance.RegisterForPushNotifications();

                        // Already asked and handled the permission, don't let this accidentally set it off again.
                        AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] = true;

                        var app = ( App ) MauiApp.Current;
                        app.UpdatePushNotificationToken( PushNotificationManager.Instance.Token );
                    } );
                }

                // Saved right away, before the async re-registration finishes, so each value
                // triggers one re-registration at most.
                var editor = sharedPrefs.Edit();
                editor.PutString( "LastPushTokenUpdateValue", localSettings.PushTokenUpdateValue );
                editor.Commit();

                // Only register for notifications if we are told to.
                if ( !localSettings.DoNotEnableNotificationsAtLaunch || AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] is true )
                {
                    Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( async () =>
                    {
                        await PlatformUtils.Current.RequestPushPermissionAsync();
                        PushNotificationManager.Instance.RegisterForPushNotifications();

                        // Already asked and handled the permission, don't let this accidentally set it off again.
                        AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] = true;

                        var app = ( App ) MauiApp.Current;
                        app.UpdatePushNotificationToken( PushNotificationManager.Instance.Token );

                        Task.Run( RestServices.ApplicationApi.UpdatePushNotificationToken );
                    } );
                }
            }

            // Runs on every start, so a notification tap that launched the activity is processed.
            PushNotificationManager.ProcessIntent( this, this.Intent, true );
        }

        protected override void OnResume()
        {
            base.OnResume();

            // A snapshot used by OnConfigurationChanged to spot font scale changes.
            _lastConfiguration = new Configuration( Resources.Configuration );

            if ( _deepLink.IsNotNullOrWhiteSpace() )
            {
                // An invalid URL string throws UriFormatException here. The link is cleared after
                // sending so it fires only once.
                MauiApp.Current.SendOnAppLinkRequestReceived( new System.Uri( _deepLink ) );
                _deepLink = null;
            }
        }

        public override void OnRequestPermissionsResult( int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults )
        {
            Platform.OnRequestPermissionsResult( requestCode, permissions, grantResults );
            base.OnRequestPermissionsResult( requestCode, permissions, grantResults );
        }

        public override void OnConfigurationChanged( Configuration newConfig )
        {
            base.OnConfigurationChanged( newConfig );

            // The night bit of the UI mode decides dark mode.
            PlatformUtils.Current.DarkMode = ( ( int ) newConfig.UiMode & 32 ) == 32;

            // Relies on OnResume having set _lastConfiguration earlier.
            if ( _lastConfiguration.FontScale != newConfig.FontScale )
            {
                // Update the values
                ( ( App ) MauiApp.Current ).SendSystemFontScaleChanged();
            }
        }

        /// <summary>
        /// Starts the splash activity in situations where the activity was launched and terminated
        /// without properly initializing. In these cases there is no Launcher activity that is the
        /// base activity so we need to start the launcher here.
        /// </summary>
        private void StartSplashActivity()
        {
            var intent = new Intent( AndroidApplication.Context, typeof( SplashActivity ) );
            // The action, data and extras are copied so a deep link that opened this activity
            // reaches the splash.
            var action = Intent?.Action;
            var url = Intent?.DataString;

            if ( Intent.Extras != null )
            {
                intent.PutExtras( Intent.Extras );
            }

            // Only view and NFC intents carry a link URL in their data.
            if ( action == Android.Content.Intent.ActionView || action == Android.Nfc.NfcAdapter.ActionNdefDiscovered )
            {
                if ( url.IsNotNullOrWhiteSpace() )
                {
                    intent.PutExtra( "_deepLinkUrl", url );
                }
            }

            // NoHistory keeps the splash off the back stack; the zero transition and Finish hide
            // this activity without animation.
            intent.AddFlags( ActivityFlags.NoHistory );

            StartActivity( intent );
            OverridePendingTransition( 0, 0 );
            Finish();

        }

        public override void OnBackPressed()
        {
            // An open popup gets the back press first.
            if ( AndroidMopups.SendBackPressed( null ) )
                return;

            // If we have a back button handler, call it and if it returns true,
            // then we handled it.
            if ( _backButtonHandlers.Count > 0 && _backButtonHandlers.Last().OnBackPressed() )
            {
                return;
            }

            base.OnBackPressed();
        }

        private void InitializeFirebase()
        {
            if ( _firebaseInitialized )
            {
                return;
            }

            var options = new global::Firebase.FirebaseOptions.Builder()
                .SetApplicationId( PushApplicationId )
                .SetProjectId( PushProjectId )
                .SetGcmSenderId( PushSenderId )
                .SetApiKey( PushApiKey )
                .Build();

            global::Firebase.FirebaseApp.InitializeApp( this, options );

            // Configuration needs to happen before this, otherwise it's too late
            //
            // Register for push notifications
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
            {
                // Channel names are set before Initialize, which reads them.
                PushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                PushNotificationManager.DefaultNotificationChannelName = "General";
            }

            PushNotificationManager.IconResource = Resource.Drawable.icon_notification;

            PushNotificationManager.Initialize( this, new PushNotificationHandler(), false, false, true );

            // Create notification channels ourselves to guarantee that the notification channel exists.
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.O )
            {
                var channelId = PushNotificationManager.DefaultNotificationChannelId;
                var channelName = PushNotificationManager.DefaultNotificationChannelName;

                ( ( NotificationManager ) GetSystemService( NotificationService ) ).CreateNotificationChannel( new NotificationChannel( channelId, channelName, NotificationImportance.High ) );
            }


            PushNotificationManager.Instance.OnTokenRefresh += Firebase_OnTokenRefresh;

            // Set only after every step succeeds; a throw anywhere above leaves it false.
            _firebaseInitialized = true;
        }

        private void Firebase_OnTokenRefresh( object source, IxroVo.PushNotification.FirebasePushNotificationTokenEventArgs e )
        {
            var currentApp = MauiApp.Current;
            if ( currentApp is App app )
            {
                app.UpdatePushNotificationToken( e.Token );
            }
        }

        private void InitializeMedia()
        {
            _mediaPlayerServiceIntent = new Intent( ApplicationContext, typeof( MediaPlayerService ) );
            _mediaPlayerServiceConnection = new MediaPlayerServiceConnection();
            // If the bind fails, both fields are cleared so OnDestroy does not unbind.
            if ( !BindService( _mediaPlayerServiceIntent, _mediaPlayerServiceConnection, Bind.AutoCreate ) )
            {
                _mediaPlayerServiceConnection = null;
                _mediaPlayerServiceIntent = null;
            }
        }

        private void InitializePopup()
        {
            if ( _popupInitialized )
            {
                return;
            }

            // Set before subscribing so handlers are never added twice.
            _popupInitialized = true;

            MopupService.Instance.Pushing += Popup_Pushing;
            MopupService.Instance.Popping += Popup_Popping;
        }

        /// <summary>
        /// Sets the status bar color.
        /// </summary>
        /// <param name="color">The color to be applied to the status bar.</param>
        public void SetStatusBarColor( Color color )
        {
            if ( _layout == null )
            {
                // No layout exists yet, so the color is kept until SetContentView builds one.
                _cachedStatusBarColor = color;
            }
            else
            {
                _layout.SetStatusBarColor( color );
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the view displayed as the contents of the activity.
        /// </summary>
        /// <param name="view">The view that should be displayed in the content area of the activity.</param>
        public override void SetContentView( AView view )
        {
            if ( AppState.Current == null )
            {
                base.SetContentView( view );
                return;
            }

            // While the app is still initializing, the layout shows the splash, which is hidden
            // later by the posted calls in OnCreate.
            _layout = new Widgets.RootContentLayout( this, view, !_appInitialized );
            if ( _cachedStatusBarColor.HasValue )
            {
                _layout.SetStatusBarColor( _cachedStatusBarColor.Value );
                _cachedStatusBarColor = null;
            }

            base.SetContentView( _layout );
        }

        /// <summary>
        /// Adds a handler that will be called when the device back button is pressed.
        /// The handler should return true/false indicating if it actually handled the
        /// back button request or not.
        /// </summary>
        /// <param name="handler">The handler to be added.</param>
        public void AddBackButtonHandler( IOnBackPressed handler )
        {
            if ( _backButtonHandlers.Contains( handler ) )
            {
                // Duplicates are rejected, so each handler appears at most once.
                throw new Exception( "Attempt to add back button handler that already exists." );
            }

            _backButtonHandlers.Add( handler );
        }

        /// <summary>
        /// Removes the specified handler from the back button handler list.
        /// </summary>
        /// <param name="handler">The handler to be removed.</param>
        public void RemoveBackButtonHandler( IOnBackPressed handler )
        {
            if ( !_backButtonHandlers.Contains( handler ) )
            {
                // Removing a handler that is not in the list throws instead of being ignored.
                throw new Exception( "Attempt to remove back button handler that doesn't exist." );
            }

            _backButtonHandlers.Remove( handler );
        }

        /// <summary>
        /// Resets the orientation to the configured value.
        /// </summary>
        public void ResetOrientation()
        {
            // Devices that are neither phones nor tablets keep their current orientation.
            if ( DeviceInfo.Idiom == DeviceIdiom.Phone )
            {
                if ( AppState.Current?.AppearanceSettings?.LockedPhoneOrientation == DeviceOrientation.Portrait )
                {
                    RequestedOrientation = ScreenOrientation.Portrait;
                }
                else if ( AppState.Current?.AppearanceSettings?.LockedPhoneOrientation == DeviceOrientation.Landscape )
                {
                    // SensorLandscape allows both landscape directions.
                    RequestedOrientation = ScreenOrientation.SensorLandscape;
                }
                else
                {
                    RequestedOrientation = ScreenOrientation.Unspecified;
                }
            }
            else if ( DeviceInfo.Idiom == DeviceIdiom.Tablet )
            {
                if ( AppState.Current?.AppearanceSettings?.LockedTabletOrientation == DeviceOrientation.Portrait )
                {
                    RequestedOrientation = ScreenOrientation.Portrait;
                }
                else if ( AppState.Current?.AppearanceSettings?.LockedTabletOrientation == DeviceOrientation.Landscape )
                {
                    RequestedOrientation = ScreenOrientation.SensorLandscape;
                }
                else
                {
                    RequestedOrientation = ScreenOrientation.Unspecified;
                }
            }
        }

        /// <summary>
        /// Reloads the entire application.
        /// </summary>
        private void ReloadApplication()
        {
            // Launches the splash to rebuild the app without finishing this activity; with
            // SingleTask it is cleared if the splash leads back here.
            StartActivity( new Intent( AndroidApplication.Context, typeof( SplashActivity ) ) );
        }

        /// <summary>
        /// Detect if the current state of the app is not valid.
        /// </summary>
        /// <returns><c>true</c> if the app state is corrupt, otherwise <c>false</c>.</returns>
        private bool AppStateIsCorrupt()
        {
            // This is here for backwards compatibility where the user updated and the new
            // demo app is being used. If so, change the server but don't force the reload
            // because the host app will do that anyway.
            if ( AppState.Current.AppId == 0 || AppState.Current.ApiKey.IsNullOrWhiteSpace() || AppState.Current.ApiUrl.IsNullOrWhiteSpace() )
            {
                return true;
            }

            return false;
        }

        private void Popup_Popping( object sender, PopupNavigationEventArgs e )
        {
            // A pop with no saved state is ignored instead of throwing.
            if ( _popupOriginalUiVisibility.Count == 0 )
            {
                return;
            }

            Window.DecorView.SystemUiVisibility = _popupOriginalUiVisibility.Pop();
        }

        private void Popup_Pushing( object sender, PopupNavigationEventArgs e )
        {
            _popupOriginalUiVisibility.Push( Window.DecorView.SystemUiVisibility );

            /*
             * NOTE: When the device navigation mode is set to Android gestures, we need to set the
             * transient bars way so we can press back to dismiss modals. If we don't do this, then
             * Samsung devices would crash when pressing the back button.
             *
             * However, if the user has the two/three button navigation mode configured then we
             * do not want to adjust the transient bars display. Doing so results in banners and
             * modals to appear behind the nav and other bars.
             *
             * To determine the current mode we look for the special navigation mode setting. A
             * value of zero, or a missing setting, is treated as gesture mode.
             */
            var navigationModeId = Resources.GetIdentifier( "config_navBarInteractionMode", "integer", "android" );
            // An identifier of zero or less means the setting is missing, which counts as gesture
            // mode like a value of 0.
            var gestureModeNavigation = navigationModeId <= 0 || Resources.GetInteger( navigationModeId ) == 0;

            // Only bottom-anchored popups in gesture mode hide the navigation bar.
            if ( gestureModeNavigation
                    && e.Page is PopupPage popupPage
                    && popupPage.Anchor == PopupPageAnchor.Bottom ) {

                Window.DecorView.SystemUiVisibility |= ( StatusBarVisibility ) ( ( int ) SystemUiFlags.HideNavigation | ( int ) SystemUiFlags.ImmersiveSticky );
            }
        }

        class MediaPlayerServiceConnection : Java.Lang.Object, IServiceConnection
        {
            public void OnServiceConnected( ComponentName name, IBinder service )
            {
                var mediaPlayerServiceBinder = service as MediaPlayerServiceBinder;

                if ( mediaPlayerServiceBinder != null )
                {
                    // Stays unchanged if the binder is of another type.
                    ActiveMediaPlayerService = mediaPlayerServiceBinder.GetMediaPlayerService();
                }
            }

            public void OnServiceDisconnected( ComponentName name )
            {
                ActiveMediaPlayerService = null;
            }
        }
    }
}
