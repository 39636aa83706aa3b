// Stands in for the Android head's server switcher (PlatformUtils.ChangeServer in MauiProgram.cs and
// SplashActivity's demo settings): the app switcher page, its values kept in the "DemoMode"
// preferences, and the start against the saved server.

using System.Security.Cryptography;
using System.Text;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The server switcher of the device host.
    /// </summary>
    public static class ServerSwitcher
    {
        private const string SharedName = "DemoMode";

        /// <summary>
        /// Shows the app switcher as the app's page, filled with the saved values; Launch saves the
        /// typed values and starts the app again, Reset Data clears the app's preferences.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <param name="restart">Starts the app again.</param>
        public static void Show( App app, Action restart )
        {
            var switcher = new AppSwitcherApp();
            switcher.Model.AppId = Preferences.Get( "DemoApplicationId", string.Empty, SharedName );
            switcher.Model.ApiUrl = Preferences.Get( "DemoApiUrl", string.Empty, SharedName );
            switcher.Model.ApiKey = Preferences.Get( "DemoApiKey", string.Empty, SharedName );

            switcher.LaunchAppClick += ( s, e ) =>
            {
                if ( !int.TryParse( switcher.Model.AppId, out _ ) || string.IsNullOrWhiteSpace( switcher.Model.ApiUrl ) || string.IsNullOrWhiteSpace( switcher.Model.ApiKey ) )
                {
                    return;
                }

                Preferences.Set( "DemoApplicationId", switcher.Model.AppId, SharedName );
                Preferences.Set( "DemoApiUrl", switcher.Model.ApiUrl, SharedName );
                Preferences.Set( "DemoApiKey", switcher.Model.ApiKey, SharedName );
                restart();
            };

            switcher.ResetDataClick += ( s, e ) =>
            {
                Preferences.Clear();
                Preferences.Set( "LastLaunchHash", string.Empty, SharedName );
            };

            app.MainPage = switcher;
        }

        /// <summary>
        /// Applies the saved server to the settings, as SplashActivity does in demo mode: the local
        /// data is wiped when the server differs from the one of the last start.
        /// </summary>
        /// <param name="settings">The settings to start with.</param>
        public static void Apply( HostSettings settings )
        {
            if ( !int.TryParse( Preferences.Get( "DemoApplicationId", null, SharedName ), out var appId ) )
            {
                return;
            }

            settings.AppId = appId;
            settings.ApiUrl = Preferences.Get( "DemoApiUrl", null, SharedName );
            settings.ApiKey = Preferences.Get( "DemoApiKey", null, SharedName );

            var hash = Convert.ToHexString( SHA1.HashData( Encoding.UTF8.GetBytes( $"{settings.AppId}:{settings.ApiUrl}:{settings.ApiKey}" ) ) );

            settings.ClearData = Preferences.Get( "LastLaunchHash", string.Empty, SharedName ) != hash;
            Preferences.Set( "LastLaunchHash", hash, SharedName );
        }
    }
}
