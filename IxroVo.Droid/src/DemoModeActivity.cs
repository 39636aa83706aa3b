using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Java.Interop;
using IxroVo.Droid.UI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid
{
    /// <summary>
    /// Rotation and screen-size changes don't recreate the activity, so OnCreate and the teardown
    /// it runs are not repeated.
    /// </summary>
    [Activity( Label = "Demo Mode", Theme = "@style/AppSwitcher", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize )]
    public class DemoModeActivity : FormsAppCompatActivity
    {
        private bool _demoModeOverride;

        protected override void OnCreate( Bundle savedInstanceState )
        {
            base.OnCreate( savedInstanceState );

            // Note unit testing relies on the activity piggy backing on the current AppState
            if ( AppState.Current?.IsDemoMode == true )
            {
                // Captured here because ClearCurrentApplication below disposes AppState.
                _demoModeOverride = true;
            }
            else
            {
                _demoModeOverride = false;
            }

            // The app may be left in the background while running demo mode or switching between orgs.
            // Ensure a clean startup when switching by clearing the Xamarin DI Container and Xamarin.Forms Application
            ClearCurrentApplication();

            // Initialize Xamarin forms with required parameters before using forms UI components
            Forms.Init( this, savedInstanceState );
            Xamarin.Essentials.Platform.Init( this, savedInstanceState );

            var application = new AppSwitcherApp();

            // Values come from the private DemoMode preferences file; on first run all three are
            // empty.
            var sharedPreferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
            application.Model.AppId = sharedPreferences.GetString( "DemoApplicationId", string.Empty );
            application.Model.ApiUrl = sharedPreferences.GetString( "DemoApiUrl", string.Empty );
            application.Model.ApiKey = sharedPreferences.GetString( "DemoApiKey", string.Empty );

            application.LaunchAppClick += LaunchButton_Click;
            application.ResetDataClick += ClearDataButton_Click;

            LoadApplication( application );

            Window.SetStatusBarColor( new Android.Graphics.Color( 68, 68, 68 ) );
        }

        private void LaunchButton_Click( object sender, EventArgs e )
        {
            var application = ( AppSwitcherApp ) sender;

            // Launch does nothing unless AppId parses as an integer and both the URL and the key
            // are non-blank.
            if ( application.Model.AppId.AsIntegerOrNull() == null || application.Model.ApiUrl.IsNullOrWhiteSpace() || application.Model.ApiKey.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Save so it's available across app restarts
            var sharedPreferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
            var sharedPreferencesEditor = sharedPreferences.Edit();
            sharedPreferencesEditor.PutString( "DemoApplicationId", application.Model.AppId );
            sharedPreferencesEditor.PutString( "DemoApiUrl", application.Model.ApiUrl );
            sharedPreferencesEditor.PutString( "DemoApiKey", application.Model.ApiKey );
            // Commit writes synchronously, so SplashActivity sees the new values when it starts.
            sharedPreferencesEditor.Commit();

            var startActivity = new Intent( Android.App.Application.Context, typeof( SplashActivity ) );
            startActivity.PutExtra( "LoadFromDemo", true );
            if ( _demoModeOverride )
            {
                // The override flag is forwarded only when this activity was opened while the app
                // was already in demo mode.
                startActivity.PutExtra( "DemoModeOverride", true );
            }

            this.StartActivity( startActivity );

            // Finishing keeps the switcher out of the back stack.
            Finish();
        }

        private void ClearDataButton_Click( object sender, EventArgs e )
        {
            // Clears only the Essentials default preferences; the DemoMode file keeps its app ID,
            // URL and key.
            Preferences.Clear();
            
            // Also reset the last-viewed page content if it was a demo app's home page
            // This prevents a flicker if a demo app is re-used when switching sites.
            var sharedPreferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
            var sharedPreferencesEditor = sharedPreferences.Edit();
            sharedPreferencesEditor.PutString( "LastLaunchHash", string.Empty );
            sharedPreferencesEditor.Commit();
        }


        /// <summary>
        /// This method isn't used by app users.
        /// It provides a way for UI Tests to open a specific app.
        /// </summary>
        /// <param name="value"></param>
        [Export]
        public void InitUnitTest( string value )
        {
            // Expects at least three comma-separated fields: app ID, API URL and API key. Anything
            // after the third is ignored, and unlike the launch button no validation or override
            // flag is applied.
            var data = value.Split( new char[] { ',' } );

            // Save so it's available across app restarts
            var sharedPreferences = GetSharedPreferences( "DemoMode", FileCreationMode.Private );
            var sharedPreferencesEditor = sharedPreferences.Edit();
            sharedPreferencesEditor.PutString( "DemoApplicationId", data[0] );
            sharedPreferencesEditor.PutString( "DemoApiUrl", data[1] );
            sharedPreferencesEditor.PutString( "DemoApiKey", data[2] );
            sharedPreferencesEditor.Commit();

            var startActivity = new Intent( Android.App.Application.Context, typeof( SplashActivity ) );
            startActivity.PutExtra( "LoadFromDemo", true );

            this.StartActivity( startActivity );

            Finish();
        }

        /// <summary>
        /// When relaunching demo mode to switch sites, ensure the prior state is cleared
        /// </summary>
        private void ClearCurrentApplication()
        {
            // AppState and the Forms application are torn down before Forms.Init and the new
            // AppSwitcherApp, which then becomes Application.Current.
            if ( AppState.Current != null )
            {
                AppState.Current.Dispose();
            }

            if ( Xamarin.Forms.Application.Current != null )
            {
                if ( Xamarin.Forms.Application.Current is IDisposable currentApplication )
                {
                    currentApplication.Dispose();
                }
                // Cleared even when the application isn't disposable, so LoadApplication always
                // starts with no current application.
                Xamarin.Forms.Application.ClearCurrent();
            }
        }
    }
}
