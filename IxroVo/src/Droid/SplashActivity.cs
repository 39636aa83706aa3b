using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using System.Runtime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IxroVo.Droid
{
    /// <summary>
    /// MainLauncher entry point that also receives deep links and NFC tags for /m/ paths on any
    /// subdomain, over both https and http.
    /// </summary>
    [Activity( Label = "Harbor Fellowship", MainLauncher = true, Theme = "@style/Splash", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize )]
    [IntentFilter( new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        AutoVerify = true,
        DataScheme = "https",
        DataHost = "*.congregation.example",
        DataPathPattern = "/m/.*" )]
    [IntentFilter( new[] { "android.nfc.action.NDEF_DISCOVERED" },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        AutoVerify = true,
        DataScheme = "https",
        DataHost = "*.congregation.example",
        DataPathPattern = "/m/.*" )]
    [IntentFilter( new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        AutoVerify = true,
        DataScheme = "http",
        DataHost = "*.congregation.example",
        DataPathPattern = "/m/.*" )]
    [IntentFilter( new[] { "android.nfc.action.NDEF_DISCOVERED" },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        AutoVerify = true,
        DataScheme = "http",
        DataHost = "*.congregation.example",
        DataPathPattern = "/m/.*" )]
    public class SplashActivity : Activity
    {
        #region Properties

        #endregion

        #region Base Method Overrides

        protected override void OnCreate( Bundle savedInstanceState )
        {
            // Any AppState left from an earlier launch is disposed before this activity starts a
            // new one.
            ClearCurrentApplication();

            // Lets the splash layout draw behind the status and navigation bars so the image fills
            // the whole screen.
            Window.DecorView.SystemUiVisibility |= ( StatusBarVisibility ) ( SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen );

            // Startup runs on a worker thread, so setting the content view afterwards still shows
            // the splash while it loads.
            AttemptApplicationStart();

            SetContentView( Resource.Layout.SplashScreen );

            base.OnCreate( savedInstanceState );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Attempts to start the application on a seperate thread so the splash screen can show.
        /// </summary>
        public void AttemptApplicationStart()
        {
            int applicationId = 12;
            string apiUrl = "https://congregation.example/api";
            string apiKey = "YOUR_API_KEY";
            var isDemofromDeepLink = false;

            // In demo mode the connection settings come from private shared preferences, with
            // built-in defaults filled in only when a value is missing or empty.
            if ( AppConfig.IsDemoMode )
            {
                var sharedPreferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
                var writePreferences = sharedPreferences.Edit();
                var hasUpdatedPreferences = false;

                // A missing or non-numeric stored id parses to 0, which counts as missing and is
                // replaced by the default.
                if ( sharedPreferences.GetString( "DemoApplicationId", null ).AsInteger() == 0 )
                {
                    writePreferences.PutString( "DemoApplicationId", "12" );
                    hasUpdatedPreferences = true;
                }

                if ( sharedPreferences.GetString( "DemoApiUrl", null ).IsNullOrWhiteSpace() )
                {
                    writePreferences.PutString( "DemoApiUrl", "https://congregation.example/api" );
                    hasUpdatedPreferences = true;
                }

                if ( sharedPreferences.GetString( "DemoApiKey", null ).IsNullOrWhiteSpace() )
                {
                    writePreferences.PutString( "DemoApiKey", "YOUR_API_KEY" );
                    hasUpdatedPreferences = true;
                }

                if ( hasUpdatedPreferences )
                {
                    // Commit is only called when at least one default was written, so a normal
                    // launch does not write preferences.
                    writePreferences.Commit();
                }

                applicationId = sharedPreferences.GetString( "DemoApplicationId", null ).AsInteger();
                apiUrl = sharedPreferences.GetString( "DemoApiUrl", null );
                apiKey = sharedPreferences.GetString( "DemoApiKey", null );

                // If a stored value is still unusable after the defaults, the app switches back to
                // the demo settings flow instead of starting.
                if ( applicationId == 0 || apiUrl.IsNullOrWhiteSpace() || apiKey.IsNullOrWhiteSpace() )
                {
                    this.ForceAppSwitch();
                    return;
                }

                var currentHash = $"{applicationId}:{apiUrl}:{apiKey}".Sha1Hash();

                if ( sharedPreferences.GetString( "LastLaunchHash", string.Empty ) != currentHash )
                {
                    // Changed demo settings are flagged for AppState, and the new hash is saved so
                    // later launches with the same settings do not raise the flag.
                    isDemofromDeepLink = true;
                    writePreferences.PutString( "LastLaunchHash", currentHash );
                    writePreferences.Commit();
                }
            }

            // Cleared again because a retry can call this method after an AppState was already
            // created.
            ClearCurrentApplication();
            AppState.Current = new AppState( applicationId, apiUrl, apiKey, isDemofromDeepLink );
            //run this on a seperate thread so the activity finishes, so the page doesn't remain in the back stack
            BeginAppStart();
        }

        /// <summary>
        /// Begins the app start process on a seperate thread.
        /// </summary>
        private void BeginAppStart()
        {
            // AppStart blocks, so it runs on the thread pool to keep the UI thread free to draw
            // the splash.
            ThreadPool.QueueUserWorkItem( o =>
            {
                // tell the utils (which will then tell the app) to start.
                IxroVo.Utilities.StartupUtilities.AppStart( out var errorMessage );
                // Any non-empty error message stops startup and shows the retry dialog; the main
                // activity is never launched.
                if ( errorMessage.IsNotNullOrWhiteSpace() )
                {
                    ShowStartupError( errorMessage );
                    return;
                }
                else
                {
                    Task.Run( async () =>
                    {
                        // Configuration must finish loading before MainActivity starts, because
                        // the main activity expects it to be ready.
                        try
                        {
                            await ( Microsoft.Maui.Controls.Application.Current as App ).LoadApplicationConfigurationAsync();
                        }
                        catch ( Exception ex )
                        {
                            ShowStartupError( ex.Message );
                            return;
                        }

                        // We want the app to start up as if it's the first time launched
                        // because the main activity will relaunch even if the splash activity is re-launched.
                        var intent = new Intent( Android.App.Application.Context, typeof( MainActivity ) );

                        var action = Intent?.Action;
                        var url = Intent?.DataString;

                        // All incoming extras are copied so data such as notification payloads
                        // reaches MainActivity.
                        if ( Intent.Extras != null )
                        {
                            intent.PutExtras( Intent.Extras );
                        }

                        // Only view and NFC intents carry a deep link; the URL is passed as an
                        // extra because MainActivity gets a new intent without this one's data.
                        if ( action == Intent.ActionView || action == "android.nfc.action.NDEF_DISCOVERED" )
                        {
                            // this is a Deep link
                            if ( url.IsNotNullOrWhiteSpace() )
                            {
                                // Put the deep link in an extra variable so we can get it after the main activity has started
                                intent.PutExtra( "_deepLinkUrl", url );
                            }
                        }

                        intent.AddFlags( ActivityFlags.NoAnimation );

                        StartActivity( intent );

                        // Together with NoAnimation this removes the transition, and Finish keeps
                        // the splash out of the back stack.
                        OverridePendingTransition( 0, 0 );
                        Finish();
                    } );
                }
            } );
        }

        /// <summary>
        /// Displays a helpful error message on the screen when we are unable to start the startup process.
        /// </summary>
        /// <param name="message">The message that will be displayed to the user.</param>
        protected void ShowStartupError( string message )
        {
            // Run this since we are running off the UI thread.
            RunOnUiThread( () =>
           {
               var alert = new AlertDialog.Builder( this );
               alert.SetTitle( "Startup Error" );
               alert.SetMessage( message );
               alert.SetPositiveButton( "Retry", ( sender, args ) =>
               {
                   // This forces the app to reset its app settings
                   if ( AppConfig.IsDemoMode && ( AppState.Current.ShowExceptions || PlatformUtils.IsOfficialRockApp() ) )
                   {
                       ForceAppSwitch();
                   }
                   else
                   {
                       AttemptApplicationStart();
                   }
               } );

               alert.Create().Show();
           } );
        }

        /// <summary>
        /// Clears the current application and releases its resources.
        /// </summary>
        private void ClearCurrentApplication()
        {
            // dispose of the current application before making a new one.
            if ( AppState.Current != null )
            {
                AppState.Current.Dispose();
                AppState.Current = null;
            }
        }

        /// <summary>
        /// Forces the app to switch back to demo settings.
        /// </summary>
        private void ForceAppSwitch()
        {
            // Launches MainActivity with the ForceAppSwitch flag and the original extras, then
            // finishes without animation, just like a normal start.
            var intent = new Intent( Android.App.Application.Context, typeof( MainActivity ) );

            // transfer the extras.
            if ( Intent.Extras != null )
            {
                intent.PutExtras( Intent.Extras );
            }

            intent.PutExtra( "ForceAppSwitch", true );
            intent.AddFlags( ActivityFlags.NoAnimation );

            StartActivity( intent );

            OverridePendingTransition( 0, 0 );
            Finish();
        }

        #endregion

        #region on click methods

        #endregion
    }
}
