/*
 * Checks that the app registered its device with the server under the stored push token and with
 * notifications on. It then has the device host deliver a push whose data names a page and a query
 * string, and tapping that push must open the page with the query value.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// Push notifications, delivered by the device host standing in for the push service.
    /// </summary>
    [Collection( "App" )]
    public class PushTests
    {
        private const string TargetPage = "ab967ec7-f7f0-4d74-aa95-511d0229e792";

        private readonly AppFixture _app;

        public PushTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void TappedPushOpensItsPage()
        {
            // The server's device records are keyed by the device GUID the app holds in AppState.
            var device = CommandTests.ServerData( _app, "PersonalDevices" )[AppState.Current.PersonalDeviceGuid.ToString()];
            Assert.Equal( Preferences.Get( "CurrentPushToken", string.Empty, "RockShell" ), ( string ) device["DeviceRegistrationId"] );
            Assert.True( ( bool ) device["NotificationsEnabled"] );

            // The command's parts are title, body and space-separated key=value data, split by
            // vertical bars; here the data carries the page GUID and its query string.
            var screen = _app.Run( $"push Prayer night | Join us tonight | Rock-PageGuid={TargetPage} Rock-QueryString=From=notification" );
            Assert.Contains( "notification: Prayer night: Join us tonight", screen );

            Assert.Contains( "Opened by notification", _app.Tap( "notification: Prayer night" ) );
        }
    }
}
