using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Xamarin.Essentials;
using Xamarin.Forms;

using Rock;
using IxroVo.PhoneGap;
using IxroVo.UI.Utilities;
using IxroVo.Utilities;

namespace IxroVo.Droid
{
    /// <summary>
    /// Orientation and screen size changes are handled in place, so the activity is not recreated
    /// and the startup work on the background thread is not started a second time.
    /// </summary>
    [Activity( Label = "Hillcrest", MainLauncher = true, Theme = "@style/Splash", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize )]
    public class SplashActivity : AppCompatActivity
    {
        #region Constants

        /// <summary>
        /// The AppCenter application secret.
        /// </summary>
        private const string AppCenterAppSecret = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// The configured application identifier.
        /// </summary>
        private const int ConfiguredApplicationId = 19;

        /// <summary>
        /// The configured API URL.
        /// </summary>
        private const string ConfiguredApiUrl = "https://server.example/api";

        /// <summary>
        /// The configured API key.
        /// </summary>
        private const string ConfiguredApiKey = "YOUR_API_KEY";

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this SplashActivity instance has called Xamarin.Forms.Init().
        /// </summary>
        /// <value>
        ///   <c>true</c> if forms initialized; otherwise, <c>false</c>.
        /// </value>
        public static bool FormsInitialized { get; private set; }

        /// <summary>
        /// Gets or sets the application to load.
        /// </summary>
        /// <value>
        /// The application to load.
        /// </value>
        public static App ApplicationToLoad { get; set; }

        /// <summary>
        /// Gets or sets the current activity, which is needed for AppCenter.
        /// </summary>
        /// <value>
        /// The current activity.
        /// </value>
        public static Activity CurrentActivity { get; set; }

        #endregion

        /// <summary>
        ///  Called when the splash activity is first loaded.
        /// </summary>
        /// <param name="savedInstanceState">State of the saved instance.</param>
        protected override void OnCreate( Bundle savedInstanceState )
        {
            // Any application state left from an earlier launch is disposed before the splash
            // layout is shown, so a relaunch never runs alongside a stale AppState or Forms
            // application.
            base.OnCreate( savedInstanceState );

            ClearCurrentApplication();

            SetContentView( Resource.Layout.splash_page );
            Window.DecorView.SystemUiVisibility |= (StatusBarVisibility)SystemUiFlags.LayoutStable | (StatusBarVisibility)SystemUiFlags.LayoutHideNavigation | (StatusBarVisibility)SystemUiFlags.LayoutFullscreen;

            // The statics outlive the activity, so Forms, Essentials and the popup plugin are set
            // up only once per process even when the splash screen is shown again.
            if ( !FormsInitialized )
            {
                // An empty or whitespace secret leaves crash reporting off.
                if ( AppCenterAppSecret.IsNotNullOrWhiteSpace() )
                {
                    // Set up AppCenter now, so that we catch crashes in Forms initialization.
                    AppCenter.Start( AppCenterAppSecret, typeof( Analytics ), typeof( Crashes ) );
                }

                // Currently un-remedied warnings:
                //
                // IndicatorView requires manual UpdateIndicatorCount call if IndicatorsShape is changed after ItemsSource. 
                // CarouselView - ItemTemplate Visual States
                Forms.SetFlags( "CarouselView_Experimental", "IndicatorView_Experimental", "SwipeView_Experimental" );

                // Forms.Init has to run before Essentials and the popup plugin, because both
                // depend on the Forms platform being in place.
                global::Xamarin.Forms.Forms.Init( this, savedInstanceState );
                Xamarin.Essentials.Platform.Init( Application );
                // CurrentActivity keeps the first splash instance that ran the setup; later splash
                // instances do not replace it.
                CurrentActivity = this;

                //
                // Init the ActionSheet service popups
                //
                global::Rg.Plugins.Popup.Popup.Init( this );

                FormsInitialized = true;
            }

            // This runs on every OnCreate, including the ones that skip the one-time setup.
            AttemptApplicationStart();
        }

        /// <summary>
        /// Attempts to start the application.
        /// </summary>
        public void AttemptApplicationStart()
        {
            var applicationId = ConfiguredApplicationId;
            var apiUrl = ConfiguredApiUrl;
            var apiKey = ConfiguredApiKey;
            var isDemoRefresh = false;
            // The extra turns on demo behaviour for this launch only, even when
            // AppConfig.IsDemoMode is false.
            var demoModeOverride = Intent.GetBooleanExtra( "DemoModeOverride", false );

            //
            // If we are running in demo mode, override the configured settings.
            //
            if ( AppConfig.IsDemoMode || demoModeOverride )
            {
                // Each demo value is stored as a string. Only the missing ones are seeded from the
                // configured constants, so values the user has edited are kept.
                var preferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
                var editor = preferences.Edit();
                var updated = false;

                //
                // Initialize any demo settings that have not been set yet.
                //
                if ( preferences.GetString( "DemoApplicationId", null ).AsInteger() == 0 )
                {
                    editor.PutString( "DemoApplicationId", ConfiguredApplicationId.ToString() );
                    updated = true;
                }

                if ( preferences.GetString( "DemoApiUrl", null ).IsNullOrWhiteSpace() )
                {
                    editor.PutString( "DemoApiUrl", ConfiguredApiUrl );
                    updated = true;
                }

                if ( preferences.GetString( "DemoApiKey", null ).IsNullOrWhiteSpace() )
                {
                    editor.PutString( "DemoApiKey", ConfiguredApiKey );
                    updated = true;
                }

                // The preferences are written only when something was seeded, so a normal launch
                // does no write.
                if ( updated )
                {
                    editor.Commit();
                }

                //
                // Now, they are configured, so load them regardless in case they changed them.
                //
                applicationId = preferences.GetString( "DemoApplicationId", null ).AsInteger();
                // The stored values are read back even when nothing was seeded, so a user's edits
                // take effect on this launch.
                apiUrl = preferences.GetString( "DemoApiUrl", null );
                apiKey = preferences.GetString( "DemoApiKey", null );
            }

            // Verify the app was configured with the required values.
            if ( applicationId == 0 || apiUrl.IsNullOrWhiteSpace() || apiKey.IsNullOrWhiteSpace() )
            {
                // A zero id or a blank URL or key sends the user to the demo mode screen instead
                // of starting, and this activity closes.
                StartActivity( new Intent( Android.App.Application.Context, typeof( DemoModeActivity ) ) );
                Finish();
                return;
            }

            //
            // Detect duplicate demo mode launches and remember to show the first time app screen.
            //
            if ( AppConfig.IsDemoMode || demoModeOverride )
            {
                var preferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
                // The hash covers the id, URL and key together, so changing any one of them marks
                // the next start as a demo refresh. For example, moving from id 19 to id 20 gives
                // a new hash.
                var hash = string.Format( "{0}:{1}:{2}", applicationId, apiUrl, apiKey ).Sha1Hash();

                // The stored hash is replaced only when it differs, so isDemoRefresh is true just
                // once for each new combination of settings.
                if ( preferences.GetString( "LastLaunchHash", string.Empty ) != hash )
                {
                    var editor = preferences.Edit();

                    isDemoRefresh = true;
                    editor.PutString( "LastLaunchHash", hash );
                    editor.Commit();
                }
            }

            // This is run a second time because a Retry from the error dialog reaches here without
            // going through OnCreate.
            ClearCurrentApplication();

            //
            // Launch the application.
            //
            AppState.Current = new AppState( applicationId, apiUrl, apiKey, isDemoRefresh );

            // AppState.Current must be set before this call, because the startup work reads it
            // from the background thread.
            BeginAppStart();
        }

        /// <summary>
        /// Runs the AppStart methods on a background thread.
        /// </summary>
        private void BeginAppStart()
        {
            // Startup runs off the UI thread so the splash screen stays responsive; all UI work
            // inside must be marshalled back to the main thread.
            ThreadPool.QueueUserWorkItem( ( o ) =>
            {
                string errorMessage;

                //
                // Perform the app start operations, then exit this thread.
                //
                StartupUtilities.AppStart( out errorMessage );

                // Any non-blank error message stops the launch here, and MainActivity is never
                // opened.
                if ( errorMessage.IsNotNullOrWhiteSpace() )
                {
                    ShowStartupError( errorMessage );

                    return;
                }

                //
                // Load the application configuration on a background thread.
                //
                Task.Run( async () =>
                {
                    var app = new App();

                    try
                    {
                        await app.LoadApplicationConfigurationAsync();
                    }
                    catch ( Exception ex )
                    {
                        ShowStartupError( ex.Message );

                        return;
                    }

                    // The static is set before MainActivity starts, so the configuration is
                    // already loaded when that activity reads it.
                    ApplicationToLoad = app;

                    //
                    // Then step back to the main tread to kick off the main activity.
                    //
                    Device.BeginInvokeOnMainThread( () =>
                    {
                        var mainIntent = new Intent( Android.App.Application.Context, typeof( MainActivity ) );
                        // The launching intent's extras and view-action data are copied over, so
                        // deep links still reach the main screen through the splash.
                        var action = Intent?.Action;
                        var dataString = Intent?.DataString;

                        if ( Intent.Extras != null )
                        {
                            mainIntent.PutExtras( Intent.Extras );
                        }

                        if ( action == Intent.ActionView && dataString.IsNotNullOrWhiteSpace() )
                        {
                            mainIntent.PutExtra( "_deepLinkUrl", dataString );
                        }

                        mainIntent.AddFlags( ActivityFlags.NoAnimation );
                        StartActivity( mainIntent );
                        // Passing 0 for both animations, along with NoAnimation, lets the splash
                        // hand over to the main screen with no visible transition.
                        OverridePendingTransition( 0, 0 );
                        Finish();
                    } );
                } );
            } );
        }

        /// <summary>
        /// Show an error dialog to the user if the app fails to start for a critical error.
        /// </summary>
        /// <param name="message">The messages to be displayed.</param>
        protected void ShowStartupError( string message )
        {
            // The extra is read up front so the Retry handler sees the same demo flag this launch
            // used.
            var overrideDemoMode = Intent.GetBooleanExtra( "DemoModeOverride", false );

            // This method is called from the startup thread, but the dialog has to be built on the
            // UI thread.
            RunOnUiThread( () =>
            {
                var builder = new Android.App.AlertDialog.Builder( this );

                builder.SetTitle( "Startup Error" );
                builder.SetMessage( message );
                builder.SetPositiveButton( "Retry", ( sender, args ) =>
                {
                    //
                    // They tapped the retry button, so try starting again.
                    //
                    if ( AppConfig.IsDemoMode || overrideDemoMode )
                    {
                        StartActivity( new Intent( Android.App.Application.Context, typeof( DemoModeActivity ) ) );
                        Finish();
                    }
                    else
                    {
                        AttemptApplicationStart();
                    }
                } );

                builder.Create().Show();
            } );
        }

        /// <summary>
        /// Clears the current application.
        /// </summary>
        private void ClearCurrentApplication()
        {
            //
            // Clear any existing objects.
            //
            if ( AppState.Current != null )
            {
                AppState.Current.Dispose();
            }

            // Forms keeps one static Application; it is disposed if possible and then cleared so
            // that a new App can become current.
            if ( Xamarin.Forms.Application.Current != null )
            {
                ( Xamarin.Forms.Application.Current as IDisposable )?.Dispose();
                Xamarin.Forms.Application.ClearCurrent();
            }
        }
    }
}
