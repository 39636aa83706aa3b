using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using IxroVo.DeviceHost;

namespace IxroVo.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port and the app on the device host against it,
    /// as a person starts them; the tests of the jobs share one run, one after another.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        private readonly Process _server;

        /// <summary>
        /// Starts the server and the app, with their data in a folder of their own.
        /// </summary>
        public AppFixture()
        {
            var folder = Directory.CreateTempSubdirectory( "ixrovo-tests" ).FullName;
            Environment.SetEnvironmentVariable( "XDG_DATA_HOME", folder );
            Environment.SetEnvironmentVariable( "IXROVO_DEVICE_DIR", Path.Combine( folder, "device" ) );

            var listener = new TcpListener( IPAddress.Loopback, 0 );
            listener.Start();
            var port = ( ( IPEndPoint ) listener.LocalEndpoint ).Port;
            listener.Stop();
            ServerUrl = $"http://127.0.0.1:{port}";

            var configuration = Path.GetFileName( Path.GetDirectoryName( AppContext.BaseDirectory.TrimEnd( '/' ) ) );
            var server = Path.GetFullPath( Path.Combine( AppContext.BaseDirectory, "../../../../../stubs/RockServer/bin", configuration, "net10.0/RockServer.dll" ) );
            _server = Process.Start( new ProcessStartInfo( "dotnet", $"\"{server}\" --urls {ServerUrl}" ) { RedirectStandardOutput = true } );
            _server.OutputDataReceived += ( s, e ) => { };
            _server.BeginOutputReadLine();

            using var client = new HttpClient();
            for ( var i = 0; i < 100 && !Answers( client ); i++ )
            {
                Thread.Sleep( 100 );
            }

            Host = new AppHost( new HostSettings { AppId = 12, ApiUrl = ServerUrl + "/api", ApiKey = "stub-api-key" } );
            Host.Start();
            Host.Settle();
        }

        /// <summary>
        /// Gets the address of the server stand-in.
        /// </summary>
        public string ServerUrl { get; }

        /// <summary>
        /// Gets the app on the device host.
        /// </summary>
        public AppHost Host { get; }

        /// <summary>
        /// Runs the commands one after another and returns the screen after the last.
        /// </summary>
        public string Run( params string[] commands )
        {
            var screen = Host.Show();
            foreach ( var command in commands )
            {
                screen = Host.Command( command );
            }

            return screen;
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public void Dispose()
        {
            _server.Kill( true );
        }

        private bool Answers( HttpClient client )
        {
            try
            {
                return client.GetAsync( ServerUrl ).Result.IsSuccessStatusCode;
            }
            catch ( AggregateException )
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The tests that share the running app.
    /// </summary>
    [CollectionDefinition( "App" )]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
