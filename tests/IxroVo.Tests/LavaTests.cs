/*
 * Tests of Lava in server XAML pages: two open a Lava page and check the rendered text, and one
 * resolves a template directly. The first test signs out, so the page renders for an anonymous
 * visitor; the second signs in, which adds an impersonation token to the give link, and checks the
 * token's stored settings through CommandTests.ServerData.
 */
using System.Text.RegularExpressions;
using IxroVo.Lava;
using IxroVo.Stubs.Device;

namespace IxroVo.Tests
{
    /// <summary>
    /// Lava in server XAML: the app's merge fields, its filters and its tags.
    /// </summary>
    [Collection( "App" )]
    public class LavaTests
    {
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string LavaPage = "82d8c3d9-b8ca-4cdd-aae3-4733ae1dc406";

        private readonly AppFixture _app;

        public LavaTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void LavaRendersMergeFieldsFiltersAndTags()
        {
            _app.Open( HomePage );
            _app.Tap( "[ Sign Out ]" );

            // The From query parameter must come out as "From: test", so page parameters can be
            // used as merge fields.
            var screen = _app.Open( LavaPage + "?From=test" );

            Assert.Contains( "Hello friend", screen );
            Assert.Contains( "Shout: GRACE HILL", screen );
            Assert.Contains( "Date: 2030-06-01 12:30", screen );
            Assert.Contains( "From: test", screen );
            // Anonymous, the link must end the line with no token appended.
            Assert.Contains( "Give: https://church.example/give\n", screen );
            Assert.Contains( "Fish & Chips <b>today</b>", screen );
            Assert.Contains( "App value: rendered", screen );
            Assert.Contains( "Anonymous", screen );
        }

        [Fact]
        public void ImpersonationTokenFilterAsksForItsExpiryUsesAndPage()
        {
            _app.SignIn( "anna", "anna-pass" );

            var screen = _app.Open( LavaPage );
            // Signed in, the link carries an rckipid token; it is used as the key into the
            // server's stored tokens.
            var token = Regex.Match( screen, @"Give: https://church\.example/give\?rckipid=(\w+)" ).Groups[1].Value;
            var stored = CommandTests.ServerData( _app, "ImpersonationTokens" )[token];

            Assert.Contains( "Hello Anna", screen );
            // The filter's arguments must reach the server as a usage limit of 3 and page id 12.
            Assert.Equal( 3, ( int ) stored["UsageLimit"] );
            Assert.Equal( 12, ( int ) stored["PageId"] );
        }

        [Fact]
        public void DateFilterLeavesAMissingValueEmpty()
        {
            // Resolves the template through DeviceDispatcher.Current.Invoke; the Date filter turns
            // an undefined value into empty text, leaving "Date: .".
            var text = DeviceDispatcher.Current.Invoke( () => "Date: {{ Missing | Date:'yyyy-MM-dd' }}.".ResolveMergeFields( LavaHelper.GetCommonMergeFields() ) );

            Assert.Equal( "Date: .", text );
        }
    }
}
