using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using IxroVo.Droid.Firebase;
using IxroVo.Models;
using Xamarin.Forms;
using Rock.Common.Mobile.Enums;
using Android.Content.PM;
using IxroVo.UI.Views;
using IxroVo.UI;
using IxroVo.PushNotification;
using Android;
using Android.Runtime;
using Android.Content.Res;
using IxroVo.Droid.Widgets;
using IxroVo.Droid.Media;
using Auth0.OidcClient;

namespace IxroVo.Droid
{
    /// <summary>
    /// The main activity where Forms will draw content to.
    /// </summary>
    [Activity( Label = "Jalrivex",
        MainLauncher = false, Exported = true,
        Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.UiMode | ConfigChanges.FontScale,
        LaunchMode = LaunchMode.SingleTask )]
    [IntentFilter(new[] { "IxroVo.Main" }, Categories = new[] { Android.Content.Intent.CategoryDefault })]
    [IntentFilter( new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryBrowsable, Android.Content.Intent.CategoryDefault },
        DataScheme = "church.jalrivex.app",
        DataHost = "auth0",
        DataPathPrefix = "/callback",
        AutoVerify = true )]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Gets or sets the active media player service.
        /// </summary>
        /// <value>
        /// The active media player service.
        /// </value>
        public static MediaPlayerService ActiveMediaPlayerService { get; private set; }

        /// <summary>
        /// The layout used to hold our root content as well as the toolbar to correctly display status bar area.
        /// </summary>
        /// <value>
        /// The root content layout.
        /// </value>
        private RootContentLayout _layout;

        /// <summary>
        /// The root layout used to generate the main toolbar area.
        /// </summary>
        /// <value>
        /// The root layout.
        /// </value>
        public Android.Widget.FrameLayout RootLayout
        {
            get
            {
                return _layout;
            }
        }

        /// <summary>
        /// Determines whether this instance has the popup been initialized.
        /// </summary>
        private bool _popupInitialized = false;

        /// <summary>
        /// The list of back button handlers that want to find out about back button presses.
        /// </summary>
        private readonly List<IOnBackPressed> _backButtonHandlers = new List<IOnBackPressed>( );

        /// <summary>
        /// A stack that records the original status bar UI visibility before any popup page is
        /// displayed. This allows us to restore the original setting when the popup pages are
        /// removed.
        /// </summary>
        private readonly Stack<StatusBarVisibility> _popupOriginalUiVisibility = new Stack<StatusBarVisibility>();

        /// <summary>The media player service intent</summary>
        Intent _mediaPlayerServiceIntent;
        /// <summary>The media player service connection</summary>
        MediaPlayerServiceConnection _mediaPlayerServiceConnection;
        /// <summary>Last device attributes</summary>
        private Configuration _lastConfiguration;

        /// <summary>
        /// Called when the activity is first created.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate( Bundle savedInstanceState )
        {
            // Both layout resources must be assigned before base.OnCreate, which is where the tab
            // bar and toolbar layouts are used.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate( savedInstanceState );

            // If we don't have an app to launch, we have to reload the app. This can sometimes
            // happen if the system loads us right away, but for some reason has unloaded the
            // SplashActivity, which is normally responsible for loading the app.
            if ( SplashActivity.ApplicationToLoad == null )
            {
                // ReloadApplication starts SplashActivity and finishes this one, so the early
                // return keeps the rest of setup from running on a dying instance.
                ReloadApplication( );
                return;
            }

            // Forms must be initialized before DependencyService, AppLinks or LoadApplication are
            // used below.
            Forms.Init( this, savedInstanceState );

            // Hook into application links so we get the notifications.
            Xamarin.Forms.Platform.Android.AppLinks.AndroidAppLinks.Init( this );

            // See https://docs.microsoft.com/en-us/xamarin/xamarin-forms/platform/android/platformfeatures
            Xamarin.Essentials.Platform.Init( this, savedInstanceState );

            // Initialize our popup with awareness of this activity.
            SplashActivity.CurrentActivity = this;
            // CurrentActivity is assigned just above and before anything resolves IPlatformUtils,
            // because the PlatformUtils constructor reads this activity's window flags.
            InitializePopup( );

            // Initialize the media service.
            InitializeMedia( );

            // Perfom any GMS related setup stuff here.
            try
            {
                // Any exception here is swallowed, so a device without cast support still finishes
                // launching.
                Android.Gms.Cast.Framework.CastContext.GetSharedInstance( this );
            }
            catch
            {
                // ignored
            }

            // Each page is responsible for setting their orientation.
            ResetOrientation( );

            // Last we need to force Shell to allow for the whole screen to be used (behind tabbar/navbar).
            // Xamarin had the great idea to force the view to only use the "safe zone" when navbar is transparent,
            // but that kills all flexibility when it comes to determining how to lay your content out. Rock can
            // determine if it should bleed to the edge, or be contained in a safe zone. We align the status bar
            // to be transparent. The PlatformAppearanceSettings will take care of positioning our content.
            Window.DecorView.SystemUiVisibility |= ( StatusBarVisibility ) ( SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen );

            // Make sure the status bar font color is correct.
            ( ( PlatformUtils ) DependencyService.Get<IPlatformUtils>( ) ).UpdateStatusBarTextInternal( this );

            // Setup our commands.
            AppState.Current.ReloadApplicationCommand = new Command( ReloadApplication );
            // Both commands start another activity and finish this one, so they must only run on
            // the UI thread of a live activity.
            AppState.Current.ChangeServerCommand = new Command( ChangeServer );

            // Switch to our main Forms shell.
            LoadApplication( SplashActivity.ApplicationToLoad );

            // This runs after LoadApplication so the app exists to receive the link. new Uri
            // throws on a relative or malformed value, so the extra must hold an absolute URL.
            if ( Intent.GetStringExtra( "_deepLinkUrl" ).IsNotNullOrWhiteSpace() )
            {
                SplashActivity.ApplicationToLoad.SendOnAppLinkRequestReceived( new Uri( Intent.GetStringExtra( "_deepLinkUrl" ) ) );
            }

            // _layout is only assigned in the SetContentView override, so this relies on content
            // having been set by now. Post defers hiding the splash until after the current UI
            // work has run.
            _layout.Post( ( ) =>
            {
                _layout.HideSplash( );
            } );
        }

        /// <summary>
        /// Called when activity is destroyed
        /// </summary>
        protected override void OnDestroy( )
        {
            // The connection is null when BindService failed or OnCreate returned early, and
            // unbinding a connection that was never bound would throw.
            if ( _mediaPlayerServiceConnection != null )
            {
                UnbindService( _mediaPlayerServiceConnection );
                _mediaPlayerServiceConnection = null;
                _mediaPlayerServiceIntent = null;
            }

            if ( _popupInitialized )
            {
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.Pushing -= Popup_Pushing;
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.Popping -= Popup_Popping;
                _popupInitialized = false;
            }

            base.OnDestroy( );
        }

        /// <summary>
        /// Called when a new instance of the application has been started and passes in
        /// an intent with information about what to open.
        /// </summary>
        /// <param name="intent">The intent.</param>
        protected override void OnNewIntent( Intent intent )
        {
            // With LaunchMode.SingleTask, a relaunch reaches this instance here rather than
            // creating a new one, so push taps and the auth0 callback intent both arrive here.
            PushNotificationManager.ProcessIntent( this, intent, true );

            // Signal the Auth0 mediator of a result. This is specifically for Android, and the entry in the
            // manifest is another part of the code that is needed for returning from the Auth0 login flows.
            ActivityMediator.Instance.Send( intent.DataString );

            base.OnNewIntent( intent );
        }

        /// <summary>
        /// Called when the activity becomes visible.
        /// </summary>
        protected override void OnStart( )
        {
            // Push setup runs on every start, not only on create, so a token or setting change
            // since the last visit is picked up.
            base.OnStart( );

            // Register for push notifications.
            if ( "YOUR_FIREBASE_APPLICATION_ID".IsNotNullOrWhiteSpace() &&
                "YOUR_FIREBASE_SENDER_ID".IsNotNullOrWhiteSpace() )
            {
                var localSettings = LocalSettingService.GetCurrentSettings( );

                // Record the last push notification token we updated with Rock. This is a quick way
                // to detect if we've already updated with Rock and we don't need to do it again.
                var prefs = Android.App.Application.Context.GetSharedPreferences( "CoreApplication", FileCreationMode.Private );
                // An empty default never matches, because the check below requires a non-blank
                // PushTokenUpdateValue.
                var lastPushNotificationToken = prefs.GetString( "LastPushTokenUpdateValue", string.Empty );

                // Re-registration only happens when a token exists and PushTokenUpdateValue
                // differs from the stored one. Bumping that setting forces exactly one more
                // re-registration.
                if ( PushNotificationManager.Instance.Token.IsNotNullOrWhiteSpace() &&
                    localSettings.PushTokenUpdateValue.IsNotNullOrWhiteSpace() &&
                    localSettings.PushTokenUpdateValue != lastPushNotificationToken )
                {
                    // This will force Analytics (and push notification handlers if used by app) to be updated with latest token.  
                    PushNotificationManager.Instance.UnregisterForPushNotifications( );
                    // Unregister must come first; registering alone would not make the manager
                    // report the token again.
                    PushNotificationManager.Instance.RegisterForPushNotifications( );

                    // Store our last push notification token so we don't perform this check again
                    // until we really need to.
                    var prefEditor = prefs.Edit();
                    prefEditor.PutString( "LastPushTokenUpdateValue", localSettings.PushTokenUpdateValue );
                    // Commit writes synchronously, so the value is stored before the next check
                    // can run.
                    prefEditor.Commit();
                }

                // If we shouldn't enable push notifications at launch, check to see whether they've been requested already.
                // If not, don't bother trying to enable them.
                if ( localSettings.DoNotEnableNotificationsAtLaunch && ( bool? ) AppState.Current.AppValues[ "core_PushNotificationHasBeenRequested" ] != true )
                {
                    // do nothing, silently
                }
                else
                {
                    // Registration is skipped only when DoNotEnableNotificationsAtLaunch is set
                    // and no earlier request was recorded. A null AppValues entry counts as not
                    // yet requested.
                    PushNotificationManager.Instance.RegisterForPushNotifications( );

                    // Remember that we've requested push notification support.
                    AppState.Current.AppValues[ "core_PushNotificationHasBeenRequested" ] = true;

                    // Turn the push token into something meaninful to core and let anyone interested know about it.
                    ( ( App ) Xamarin.Forms.Application.Current ).UpdatePushNotificationToken( PushNotificationManager.Instance.Token, false );
                }
            }

            // Pass the intent to the notification processor, so it can set stuff up
            // if the user tapped on a push notification.
            // NOTE that this happens after we broadcast new device info, so the server will have
            // correct info, just in case the user turns off "user identity" right away.
            PushNotificationManager.ProcessIntent( this, Intent, true );
        }

        /// <summary>
        /// Called when the activity comes to the foreground and becomes interactive
        /// </summary>
        protected override void OnResume( )
        {
            base.OnResume( );

            // Restart any communication channels since we have returned from the background.
            ActivityMediator.Instance.Cancel( );

            // A copy is taken so later comparisons use the state at resume time rather than the
            // live configuration object.
            _lastConfiguration = new Configuration( Resources.Configuration );
        }

        /// <summary>
        /// Device Attributes have changed.
        /// </summary>
        /// <param name="newConfig"></param>
        public override void OnConfigurationChanged( Configuration newConfig )
        {
            // The Activity attribute lists Orientation, ScreenSize, UiMode and FontScale in
            // ConfigChanges, so these changes arrive here instead of recreating the activity.
            base.OnConfigurationChanged( newConfig );

            // Update the Platform class with new device information.
            var platformUtils = ( PlatformUtils ) DependencyService.Get<IPlatformUtils>( );
            // Only the night bits are compared; the UI mode type bits in the same value do not
            // affect DarkMode. The setter raises DarkModeChanged only on an actual change.
            platformUtils.DarkMode = ( ( int ) newConfig.UiMode & ( int ) UiMode.NightYes ) == ( int ) UiMode.NightYes;

            // Change the user preference setting to reflect the system font size
            if ( _lastConfiguration.FontScale != newConfig.FontScale )
            {
                ( ( App ) Xamarin.Forms.Application.Current ).SendSystemFontScaleChanged( );
            }
        }

        /// <summary>
        /// The <see cref="MediaPlayerServiceConnection"/> class
        /// </summary>
        /// <seealso cref="Java.Lang.Object" />
        /// <seealso cref="Android.Content.IServiceConnection" />
        class MediaPlayerServiceConnection : Java.Lang.Object, IServiceConnection
        {
            /// <summary>
            /// Handling the event when a Service has been connected to
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="service">The service.</param>
            public void OnServiceConnected( ComponentName name, IBinder service )
            {
                // Any other binder type leaves ActiveMediaPlayerService unchanged.
                var serviceBinder = service as MediaPlayerServiceBinder;
                if ( serviceBinder != null )
                    ActiveMediaPlayerService = serviceBinder.GetMediaPlayerService( );
            }

            /// <summary>
            /// Handling the event when a Service has been disconnected from
            /// </summary>
            /// <param name="name">The name.</param>
            public void OnServiceDisconnected( ComponentName name )
            {
                // ActiveMediaPlayerService is static, so clearing it here affects every reader,
                // not just this activity.
                ActiveMediaPlayerService = null;
            }
        }

        /// <summary>
        /// Initializes the media.
        /// </summary>
        void InitializeMedia( )
        {
            // AutoCreate starts the service if it is not already running, and keeps it alive while
            // it is bound.
            _mediaPlayerServiceIntent = new Intent( ApplicationContext, typeof( MediaPlayerService ) );

            _mediaPlayerServiceConnection = new MediaPlayerServiceConnection( );
            // A false return means nothing was bound, so both fields are cleared and OnDestroy
            // skips UnbindService.
            if ( !BindService( _mediaPlayerServiceIntent, _mediaPlayerServiceConnection, Bind.AutoCreate ) )
            {
                _mediaPlayerServiceConnection = null;
                _mediaPlayerServiceIntent = null;
            }
        }

        /// <summary>
        /// Initializes the popup.
        /// 
        /// We need to both init the popup model, as well as hook into the Popup and Popping events.
        /// This somewhat duplicates what is done in Rg.Plugins.Popup.Popup.Init() but we are doing
        /// it so that we can perform additional duties related to navigation bar color and status
        /// bar states.
        /// </summary>
        private void InitializePopup( )
        {
            // We still need to call Popup.Init() to initialize internal things related to Animations.
            Rg.Plugins.Popup.Popup.Init( this );

            // If we've already hooked the events, don't do it again.
            if ( _popupInitialized )
            {
                // Popup.Init above runs on every call, but this guard keeps this instance from
                // adding its Pushing and Popping handlers twice.
                return;
            }

            _popupInitialized = true;

            // Pushing and Popping work as a pair through _popupOriginalUiVisibility: each push
            // records one entry and each pop restores one.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.Pushing += Popup_Pushing;
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.Popping += Popup_Popping;
        }

        /// <summary>
        /// Set the status bar color.
        /// </summary>
        /// <param name="color">The new color to set.</param>
        public void SetStatusBarColor( Android.Graphics.Color color )
        {
            // Set the actual window value to transaprent, we'll draw
            // the proper color using the layout.
            base.SetStatusBarColor( Android.Graphics.Color.Transparent );
            // The window itself stays transparent and the layout paints the color, which keeps it
            // visible behind the full-screen layout flags set in OnCreate.
            _layout.SetStatusBarColor( color );
        }

        /// <summary>
        /// When a popup page is being pushed, if it's a PopupPage then adjust the status bar area depending on the anchor.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Navigation args.</param>
        private void Popup_Pushing( object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e )
        {
            // Record the original UI visibility so we can restore it when the popup
            // page is removed.
            _popupOriginalUiVisibility.Push( Window.DecorView.SystemUiVisibility );

            //
            // Sigh. On devices that support button combos to trigger home screen, special
            // code needs to be executed to make sure they are not blocked.
            //
            var remover = Resources.GetIdentifier("config_navBarInteractionMode", "integer", "android");
            // GetIdentifier returns 0 when the resource is missing, so those devices fall through
            // to the anchor check. The state was already pushed above, so Popping still has an
            // entry when this returns early.
            if (remover > 0)
            {
                var resourceValue = Resources.GetInteger(remover);

                if (resourceValue != 0)
                {
                    return;
                }
            }

            //
            // Determine if this popup page is anchored to the bottom. If so then hide the
            // navigation bar so the popup covers it.
            //
            if ( ( e.Page as PopupPage )?.Anchor == PopupPageAnchor.Bottom )
            {
                //
                // Add the modified flags by OR'ing our values in. Be carefull here, if you
                // try to simply just assign a new value, you'll override any flags required
                // to make the status bar work correctly.
                //
                Window.DecorView.SystemUiVisibility |= ( StatusBarVisibility ) ( SystemUiFlags.HideNavigation | SystemUiFlags.ImmersiveSticky );
            }
        }

        /// <summary>
        /// When a popup page is being popped, restore the status bar area if we modified it in Popup_Pushing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Navigation args.</param>
        private void Popup_Popping( object sender, Rg.Plugins.Popup.Events.PopupNavigationEventArgs e )
        {
            // With no recorded entry, the current visibility is left as it is rather than throwing
            // from Pop.
            if ( _popupOriginalUiVisibility.Count == 0 )
            {
                return;
            }

            // Entries come back last in, first out, so closing nested popups in order ends with
            // the visibility from before the first popup.
            Window.DecorView.SystemUiVisibility = _popupOriginalUiVisibility.Pop( );
        }

        /// <summary>
        /// Handle permission request results.  The method is *required* to pass the results into Xamarin.Essentials
        /// </summary>
        /// <param name="requestCode">the permission request code</param>
        /// <param name="permissions">the permissions requested</param>
        /// <param name="grantResults">the results of the permission requests</param>
        public override void OnRequestPermissionsResult( int requestCode, string[ ] permissions, [ GeneratedEnum ] Android.Content.PM.Permission[ ] grantResults )
        {
            // Xamarin.Essentials must see the results for its own permission requests to complete;
            // base still receives them afterwards.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult( requestCode, permissions, grantResults );

            base.OnRequestPermissionsResult( requestCode, permissions, grantResults );
        }

        // Order is popup pages, then the most recently added handler, then the default behavior.
        // Only the last handler is asked; if it returns false, earlier handlers are skipped.
        public override void OnBackPressed( )
        {
            // Give priority to popup pages.
            if ( Rg.Plugins.Popup.Popup.SendBackPressed( null ) )
            {
                return;
            }

            // Next up is back button handlers.
            if ( _backButtonHandlers.Count > 0 )
            {
                if ( _backButtonHandlers.Last( ).OnBackPressed( ) )
                {
                    return;
                }
            }

            base.OnBackPressed( );
        }

        // Every content view is wrapped, so _layout always refers to the wrapper around the
        // current content.
        public override void SetContentView( Android.Views.View view )
        {
            // Give us an extra layer so we can draw stuff under the toolbar.
            _layout = new RootContentLayout( this, view );
            base.SetContentView( _layout );
        }

        /// <summary>
        /// Adds the back button handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <exception cref="System.Exception">Attempt to add back button handler that already exists.</exception>
        public void AddBackButtonHandler( IOnBackPressed handler )
        {
            // Adding the same handler twice throws, so each handler appears in the list once.
            if ( _backButtonHandlers.Contains( handler ) )
            {
                throw new Exception( "Attempt to add back button handler that already exists." );
            }

            _backButtonHandlers.Add( handler );
        }

        /// <summary>
        /// Removes the back button handler.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <exception cref="System.Exception">Attempt to remove back button handler that doesn't exist.</exception>
        public void RemoveBackButtonHandler( IOnBackPressed handler )
        {
            // Removing a handler that is not registered throws rather than being ignored, so adds
            // and removes must be paired.
            if ( !_backButtonHandlers.Contains( handler ) )
            {
                throw new Exception( "Attempt to remove back button handler that doesn't exist." );
            }

            _backButtonHandlers.Remove( handler );
        }

        /// <summary>
        /// Resets the orientation to the defaults specified by IxroVo modifiers.
        /// </summary>
        public void ResetOrientation( )
        {
            // Only phones and tablets are handled; other idioms keep whatever RequestedOrientation
            // already had. A null AppState or setting gives Unspecified.
            if ( Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone )
            {
                if ( AppState.Current?.AppearanceSettings?.LockedPhoneOrientation == DeviceOrientation.Portrait )
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                }
                else if ( AppState.Current?.AppearanceSettings?.LockedPhoneOrientation == DeviceOrientation.Landscape )
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                }
                else
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
                }
            }
            else if ( Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet )
            {
                if ( AppState.Current?.AppearanceSettings?.LockedTabletOrientation == DeviceOrientation.Portrait )
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                }
                else if ( AppState.Current?.AppearanceSettings?.LockedTabletOrientation == DeviceOrientation.Landscape )
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
                }
                else
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
                }
            }
        }

        private void ReloadApplication( )
        {
            // Finish follows StartActivity so this instance does not stay behind the new one.
            StartActivity( new Intent( Android.App.Application.Context, typeof( SplashActivity ) ) );
            Finish( );
        }

        private void ChangeServer( )
        {
            StartActivity( new Intent( Android.App.Application.Context, typeof( DemoModeActivity ) ) );
            Finish( );
        }
    }
}
