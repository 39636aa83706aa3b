using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using IxroVo.DeviceHost;
using IxroVo.Enums;
using IxroVo.Stubs.Device;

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
            Environment.SetEnvironmentVariable( "IXROVO_BIBLE_API_URL", ServerUrl + "/bible/" );

            // The server's build beside this one: bin/Configuration/net10.0, or with --artifacts-path bin/Project/configuration.
            var here = AppContext.BaseDirectory.TrimEnd( '/' );
            var server = new[]
            {
                Path.Combine( here, "../../../../../stubs/RockServer/bin", Path.GetFileName( Path.GetDirectoryName( here ) ), "net10.0/RockServer.dll" ),
                Path.Combine( here, "../../RockServer", Path.GetFileName( here ), "RockServer.dll" )
            }.Select( Path.GetFullPath ).First( File.Exists );
            _server = Process.Start( new ProcessStartInfo( "dotnet", $"\"{server}\" --urls {ServerUrl}" ) { RedirectStandardOutput = true } );
            _server.OutputDataReceived += ( s, e ) => ServerOutput.Enqueue( e.Data );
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
        /// Gets the lines the server stand-in printed (e.g. the codes it would have sent).
        /// </summary>
        public System.Collections.Concurrent.ConcurrentQueue<string> ServerOutput { get; } = new();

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
        /// Taps the first numbered item whose line holds the text, and returns the screen then.
        /// </summary>
        public string Tap( string text )
        {
            return Host.Command( $"tap {Number( text )}" );
        }

        /// <summary>
        /// Taps the numbered item holding <paramref name="item"/> nearest after (or before) the first line that
        /// holds the text, e.g. a row's swipe action, and returns the screen then.
        /// </summary>
        public string TapNear( string text, string item, bool before = false )
        {
            var lines = Host.Show().Split( '\n' );
            var index = Array.FindIndex( lines, l => l.Contains( text ) );
            var line = before ? lines.Take( index ).Last( l => l.Contains( item ) ) : lines.Skip( index ).First( l => l.Contains( item ) );

            return Host.Command( $"tap {Regex.Match( line, @"\[(\d+)\]" ).Groups[1].Value}" );
        }

        /// <summary>
        /// Types into the first field whose own line holds the text (e.g. its placeholder), and returns the screen then.
        /// </summary>
        public string TypeInto( string text, string value )
        {
            return Host.Command( $"type {Number( text )} {value}" );
        }

        /// <summary>
        /// Types into the first field after the line that holds the label, and returns the screen then.
        /// </summary>
        public string Type( string label, string value )
        {
            return Host.Command( $"type {Number( label, true )} {value}" );
        }

        /// <summary>
        /// Selects the value in the first picker after the line that holds the label, and returns the screen then.
        /// </summary>
        public string Select( string label, string value )
        {
            return Host.Command( $"select {Number( label, true )} {value}" );
        }

        /// <summary>
        /// Opens a page of the package as the app's own navigation does ("pageGuid?Key=Value&amp;..."),
        /// and returns the screen then.
        /// </summary>
        public string Open( string page )
        {
            var parts = page.Split( '?', 2 );
            var query = parts.Length < 2 ? null : parts[1].Split( '&' ).Select( p => p.Split( '=', 2 ) ).ToDictionary( p => p[0], p => p.ElementAtOrDefault( 1 ) );

            DeviceDispatcher.Current.Invoke( () =>
            {
                var root = Application.Current.Windows[0].Page;
                return AppState.Current.NavigateToPage( root.Navigation.NavigationStack.LastOrDefault() ?? root, Guid.Parse( parts[0] ), NavigateMode.Show, query );
            } );
            Host.Settle();

            return Host.Show();
        }

        /// <summary>
        /// Signs in on the package's login page, and returns the screen then.
        /// </summary>
        public string SignIn( string userName, string password )
        {
            Open( "583ccc97-e73a-4e10-9f9b-595bb00c9101" );
            Type( "Username", userName );

            // The password's return key signs in, as the Login button does.
            return Type( "Password", password );
        }

        /// <summary>
        /// Signs in as one of the seed's people (password "NAME-pass"), unless that person is signed in already.
        /// </summary>
        public void SignInAs( string userName )
        {
            if ( AppState.Current.CurrentPerson?.Email != $"{userName}@example.org" )
            {
                SignIn( userName, $"{userName}-pass" );
            }
        }

        /// <summary>
        /// The number of the first item whose line holds the text, or (for a label) of the first item after it.
        /// </summary>
        private int Number( string text, bool after = false )
        {
            var lines = Host.Show().Split( '\n' );
            var index = Array.FindIndex( lines, l => l.Contains( text ) );
            Assert.True( index >= 0, $"\"{text}\" is not on the screen:\n{string.Join( '\n', lines )}" );
            var line = lines.Skip( after ? index + 1 : index ).First( l => Regex.IsMatch( l, @"^\s*\[\d+\]" ) );

            return int.Parse( Regex.Match( line, @"\[(\d+)\]" ).Groups[1].Value );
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
