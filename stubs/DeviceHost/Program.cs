// Stands in for launching the app on the phone: reads the settings (which server the app talks
// to), starts the app, prints its screen and reads commands from standard input.

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// What the app is started with: environment IXROVO_APP_ID, IXROVO_API_URL, IXROVO_API_KEY,
    /// IXROVO_CLEAR_DATA (true/false), IXROVO_LINK; or the command line --app-id, --api-url,
    /// --api-key, --clear-data, --link URL (a deep link handed to the app once it has started).
    /// </summary>
    public sealed class HostSettings
    {
        /// <summary>Gets or sets the application id.</summary>
        public int AppId { get; set; }

        /// <summary>Gets or sets the API URL of the server, e.g. http://127.0.0.1:5000/api.</summary>
        public string ApiUrl { get; set; }

        /// <summary>Gets or sets the API key.</summary>
        public string ApiKey { get; set; }

        /// <summary>Gets or sets whether the local data is wiped at start.</summary>
        public bool ClearData { get; set; }

        /// <summary>Gets or sets the deep link handed to the app once it has started.</summary>
        public string Link { get; set; }

        /// <summary>
        /// Reads the settings from the environment, then the command line.
        /// </summary>
        public static HostSettings Read( string[] args )
        {
            var values = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase )
            {
                ["app-id"] = Environment.GetEnvironmentVariable( "IXROVO_APP_ID" ),
                ["api-url"] = Environment.GetEnvironmentVariable( "IXROVO_API_URL" ),
                ["api-key"] = Environment.GetEnvironmentVariable( "IXROVO_API_KEY" ),
                ["clear-data"] = Environment.GetEnvironmentVariable( "IXROVO_CLEAR_DATA" ),
                ["link"] = Environment.GetEnvironmentVariable( "IXROVO_LINK" )
            };

            for ( var i = 0; i < args.Length; i++ )
            {
                var name = args[i].TrimStart( '-' );
                values[name] = name == "clear-data" ? "true" : args.ElementAtOrDefault( ++i );
            }

            return new HostSettings
            {
                AppId = int.TryParse( values["app-id"], out var id ) ? id : 0,
                ApiUrl = values["api-url"],
                ApiKey = values["api-key"],
                ClearData = bool.TryParse( values["clear-data"], out var clear ) && clear,
                Link = string.IsNullOrWhiteSpace( values["link"] ) ? null : values["link"]
            };
        }
    }

    /// <summary>
    /// The device host program.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the app and runs the commands typed on standard input.
        /// </summary>
        public static int Main( string[] args )
        {
            var settings = HostSettings.Read( args );

            if ( settings.AppId == 0 || string.IsNullOrWhiteSpace( settings.ApiUrl ) || string.IsNullOrWhiteSpace( settings.ApiKey ) )
            {
                Console.Error.WriteLine( "Set IXROVO_APP_ID, IXROVO_API_URL and IXROVO_API_KEY (or --app-id, --api-url, --api-key)." );
                return 2;
            }

            var host = new AppHost( settings );
            host.Start();
            Console.WriteLine( host.Show() );

            string line;
            while ( ( line = Console.ReadLine() ) != null && line.Trim() != "quit" )
            {
                Console.WriteLine( host.Command( line ) );
            }

            // The app's worker threads (image loader) run until the process ends, as on the phone.
            Environment.Exit( 0 );
            return 0;
        }
    }
}
