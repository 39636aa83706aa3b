using System.Text.Json.Nodes;
using IxroVo.Models;

namespace IxroVo.Tests
{
    /// <summary>
    /// The commands server XAML binds: toast, action panel, local state (context, app values, user
    /// preferences, view properties, page events, focus, clipboard), those that hand work to
    /// another app on the phone, those that call the server, and the media player commands.
    /// </summary>
    [Collection( "App" )]
    public class CommandTests
    {
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string CommandsPage = "1cb51915-f9b0-4183-8ecb-b0171e114086";

        private const string LavaPage = "82d8c3d9-b8ca-4cdd-aae3-4733ae1dc406";

        private const string MediaPage = "33b1c740-5508-491a-92b5-6e4adab7fe56";

        private readonly AppFixture _app;

        public CommandTests( AppFixture app )
        {
            _app = app;
        }

        /// <summary>
        /// Gets what the server stand-in stores under a name (a table or a list).
        /// </summary>
        internal static JsonNode ServerData( AppFixture app, string name )
        {
            using var client = new HttpClient();

            // Blocking on the result turns a failed request into an exception in the test; the
            // JSON is parsed as a node, so a table is indexed by key and a list by position.
            return JsonNode.Parse( client.GetStringAsync( $"{app.ServerUrl}/admin/data/{name}" ).Result );
        }

        [Fact]
        public void ToastAndActionPanelShowOnTop()
        {
            _app.Open( CommandsPage );

            Assert.Contains( "Hello from a toast", _app.Tap( "[ Toast ]" ) );
            // Back returns from the toast to the page before the action panel is opened.
            _app.Run( "back" );

            Assert.Contains( "=== Pick one ===", _app.Tap( "[ Actions ]" ) );
            Assert.Contains( "Hi there", _app.Tap( "[ Say Hi ]" ) );
            _app.Run( "back" );
        }

        [Fact]
        public void LocalCommandsChangeTheAppsState()
        {
            _app.Open( CommandsPage );

            _app.Tap( "[ Set Campus ]" );
            // The new campus context shows only after Reload rebuilds the page, and it carries
            // over to the Lava page.
            Assert.Contains( "Campus context: d512653e-4579-4167-a734-e1b88877457b", _app.Tap( "[ Reload ]" ) );
            Assert.Contains( "Campus: d512653e-4579-4167-a734-e1b88877457b", _app.Open( LavaPage ) );
            _app.Open( CommandsPage );
            _app.Tap( "[ Clear Campus ]" );
            Assert.Null( LocalContextService.GetByName( "Campus" ) );

            Assert.Contains( "Color: Blue", _app.Tap( "[ Set Color ]" ) );
            _app.Tap( "[ Prefer Dark ]" );
            Assert.Equal( "dark", AppState.Current.AppValues["user-preference-theme"] );
            _app.Tap( "[ Clear Preferences ]" );
            Assert.False( AppState.Current.AppValues.ContainsKey( "user-preference-theme" ) );
            Assert.Contains( "All done", _app.Tap( "[ Aggregate ]" ) );
            // The aggregate command changed the color as well, which shows once back on the page.
            Assert.Contains( "Color: Green", _app.Run( "back" ) );
            Assert.Contains( "entry \"Note\": Filled in", _app.Tap( "[ Fill Note ]" ) );
            Assert.Contains( "Greeting: Hello", _app.Tap( "[ Page Event ]" ) );

            _app.Tap( "[ Focus Note ]" );
            // Focus and a button's enabled state belong to MAUI elements, so they are read on the
            // device dispatcher rather than the test thread.
            Assert.True( DeviceDispatcherInvoke( () => FindEntry( "Note" ).IsFocused ) );
            _app.Tap( "[ Copy ]" );
            Assert.Equal( "Copied text", Clipboard.Default.GetTextAsync().Result );
            _app.Tap( "[ Scroll ]" );
            // The Scroll button is expected to be enabled again once its scroll has finished.
            Assert.True( DeviceDispatcherInvoke( () => FindButton( "Scroll" ).IsEnabled ), "the scroll finished" );
        }

        [Fact]
        public void DeviceCommandsHandTheirWorkToTheDevice()
        {
            _app.Open( CommandsPage );

            // Each device command only prints what it would hand to another app, so all ten taps
            // run inside one console capture.
            var printed = Printed( "[ Call ]", "[ Email ]", "[ Text ]", "[ Share ]", "[ Map ]", "[ Browser ]", "[ External Browser ]", "[ App Settings ]", "[ Pass ]", "[ Haptic ]" );

            Assert.Contains( ">> dial: (555) 123-4567", printed );
            Assert.Contains( ">> email: to office@church.example subject \"Hello\" body \"See you Sunday\"", printed );
            Assert.Contains( ">> sms: to 5551234567 body \"Running late\"", printed );
            Assert.Contains( ">> share: Grace Hill Join us https://church.example/", printed );
            Assert.Contains( ">> launch: http://maps.google.com/?q=1 Main St, Springfield", printed );
            Assert.Contains( ">> browser: https://church.example/give", printed );
            Assert.Contains( ">> browser: https://church.example/events", printed );
            Assert.Contains( ">> settings:", printed );
            Assert.Contains( ">> browser: https://church.example/pass.pkpass", printed );
            Assert.Contains( ">> haptics: Click", printed );

            Assert.Contains( "You're all set to receive push notifications.", _app.Tap( "[ Push Notifications ]" ) );
            // OK dismisses the alert the push command shows before the calendar tap.
            _app.Tap( "[ OK ]" );
            Assert.Contains( ">> calendar: Picnic 2030-06-01 12:00 to 2030-06-01 14:00 at Park", Printed( "[ Calendar ]" ) );
            _app.Tap( "[ OK ]" );
        }

        [Fact]
        public void ServerCommandsStoreTheirWorkOnTheServer()
        {
            _app.Open( HomePage );
            // Signing out first makes Follow meet the signed-out case, and back dismisses its
            // alert.
            _app.Tap( "[ Sign Out ]" );
            _app.Open( CommandsPage );
            Assert.Contains( "You must be logged in to follow this item.", _app.Tap( "[ Follow ]" ) );
            _app.Run( "back" );

            _app.SignIn( "anna", "anna-pass" );
            _app.Open( CommandsPage );
            // The key under which the following is expected in the server's Followings table.
            const string following = "98302862-7574-4e51-bea0-2f2a2c0e2f2d/16/7/Watch";

            Assert.Contains( "The item has been followed.", _app.Tap( "[ Follow ]" ) );
            _app.Run( "back" );
            Assert.NotNull( ServerData( _app, "Followings" )[following] );
            Assert.Contains( "Stopped following", _app.Tap( "[ Unfollow ]" ) );
            _app.Run( "back" );
            Assert.Null( ServerData( _app, "Followings" )[following] );

            // The count is read before praying, so the check holds whatever earlier runs added.
            var prayers = ( int ) ServerData( _app, "PrayerRequests" )[0]["PrayerCount"];
            _app.Tap( "[ Pray ]" );
            Assert.Equal( prayers + 1, ( int ) ServerData( _app, "PrayerRequests" )[0]["PrayerCount"] );

            Assert.Contains( "Opened by set", _app.Tap( "[ Message Selected ]" ) );
            // The opened page's EntitySetGuid parameter names the set the server created, whose
            // second entity is checked.
            var setGuid = ( ( Cms.RockPage ) AppState.Current.GetCurrentPage() ).PageContent.QueryStringParams["EntitySetGuid"];
            Assert.Equal( "06801afd-a0a7-468e-916b-5ab168fcd6be", ( string ) ServerData( _app, "CreatedEntitySets" )[setGuid]["EntityGuids"][1] );

            _app.Open( CommandsPage );
            _app.Tap( "[ Record Now ]" );
            _app.Tap( "[ Record Visit ]" );
            _app.Open( HomePage );
            // Interactions are read after opening the home page, as the Bible test does; both the
            // tapped summary and the page visit must be there.
            var interactions = ServerData( _app, "Interactions" ).ToJsonString();
            Assert.Contains( "\"Summary\":\"Tapped record now\"", interactions );
            Assert.Contains( "\"ChannelGuid\":\"a3b7c1e2-5f64-4d8a-b9c0-1e2f3a4b5c6d\",\"ChannelId\":null,\"ComponentName\":\"Commands Page\"", interactions );
        }

        [Fact]
        public void ProfilePhotoCommandUploadsTheCroppedPhoto()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( CommandsPage );
            // PickPhoto supplies a blue image while the Profile Photo tap runs, and Save then
            // uploads the crop.
            ProfileTests.PickPhoto( _app, SkiaSharp.SKColors.Blue, () => _app.Tap( "[ Profile Photo ]" ) );

            Assert.Contains( "Successfully updated the profile picture.", _app.Tap( "[ Save ]" ) );
            _app.Run( "back" );

            using var client = new HttpClient();
            using var photo = SkiaSharp.SKBitmap.Decode( client.GetByteArrayAsync( AppState.Current.CurrentPersonPhotoUrl ).Result );
            Assert.Contains( "/photos/98302862-7574-4e51-bea0-2f2a2c0e2f2d", AppState.Current.CurrentPersonPhotoUrl );
            // The photo is fetched from the URL the app now holds, and its centre pixel, which a
            // crop keeps, must still be mostly blue.
            Assert.True( photo.GetPixel( photo.Width / 2, photo.Height / 2 ).Blue > 200, "the stored photo is the picked blue one" );
        }

        [Fact]
        public void PlayVideoAndPlayAudioOpenAFullScreenPlayer()
        {
            _app.Open( MediaPage );

            Assert.Contains( "media: https://media.church.example/welcome.mp4 (Playing)", _app.Tap( "[ Play Video ]" ) );
            Assert.Contains( "=== Media ===", _app.Run( "back" ) );
            Assert.Contains( "media: https://media.church.example/podcast.mp3 (Playing)", _app.Tap( "[ Play Audio ]" ) );
            Assert.Contains( "=== Media ===", _app.Run( "back" ) );
        }

        /// <summary>
        /// Taps the items one after another and returns what the device printed meanwhile.
        /// </summary>
        private string Printed( params string[] items )
        {
            // Output from the taps goes to a StringWriter, and the finally puts the old writer
            // back even if a tap throws, so later tests still print to the real console.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut( output );

            try
            {
                foreach ( var item in items )
                {
                    _app.Tap( item );
                }
            }
            finally
            {
                Console.SetOut( console );
            }

            return output.ToString();
        }

        private Entry FindEntry( string placeholder )
        {
            var page = ( ContentPage ) AppState.Current.GetCurrentPage();

            // First throws when no entry has the placeholder, failing the test at that point.
            return page.GetVisualTreeDescendants().OfType<Entry>().First( e => e.Placeholder == placeholder );
        }

        private Button FindButton( string text )
        {
            var page = ( ContentPage ) AppState.Current.GetCurrentPage();

            return page.GetVisualTreeDescendants().OfType<Button>().First( b => b.Text == text );
        }

        /// <summary>
        /// Runs the function on the device's dispatcher and returns its value.
        /// </summary>
        private static T DeviceDispatcherInvoke<T>( Func<T> action )
        {
            return Stubs.Device.DeviceDispatcher.Current.Invoke( action );
        }
    }
}
