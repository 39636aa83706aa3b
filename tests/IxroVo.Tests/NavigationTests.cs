/*
 * Tests of shells and navigation, each checking the screen returned by a tap or by a "back",
 * "link", "show" or "resume" command, where a "=== Title ===" line heads each page. Publish posts
 * new package settings to the server and then resumes the app, which loads the package and
 * restarts under the shell it names. The shell tests restore the Blank shell in finally blocks, so
 * later tests in the collection start under it even when an assertion fails. The app switcher test
 * leaves the app pointed at the typed server with no one signed in.
 */
using System.Text;
using IxroVo.UI.Shells;

namespace IxroVo.Tests
{
    /// <summary>
    /// Shells and navigation: push, replace, show, pop, cover sheets, popups, page authorization,
    /// deep links, a new package at resume (Blank, Tabbed and Flyout shells) and the server switcher.
    /// </summary>
    [Collection( "App" )]
    public class NavigationTests
    {
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string NavigationPage = "e0a5999d-734b-4a2b-a8a8-94b352e77a79";

        private const string StaffOnlyPage = "48b5bfb4-965c-4cdb-b0b1-52f92c548c46";

        private readonly AppFixture _app;

        public NavigationTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void PushReplaceShowAndPopMoveThroughThePages()
        {
            _app.Open( NavigationPage );

            // Two pushes followed by two backs walk the stack up and then down again to the
            // navigation page.
            Assert.Contains( "Opened by push", _app.Tap( "[ Push Target ]" ) );
            Assert.Contains( "Opened by target", _app.Tap( "[ Push Target Again ]" ) );
            Assert.Contains( "Opened by push", _app.Tap( "[ Back ]" ) );
            Assert.Contains( "=== Navigation ===", _app.Tap( "[ Back ]" ) );

            Assert.Contains( "Opened by replace", _app.Tap( "[ Replace With Target ]" ) );
            // Replace takes the navigation page off the stack, so back must not return to it.
            Assert.DoesNotContain( "=== Navigation ===", _app.Run( "back" ) );

            _app.Open( NavigationPage );
            Assert.Contains( "Opened by show", _app.Tap( "[ Show Target ]" ) );
            // After Show, back goes to Home and not to the navigation page.
            Assert.Contains( "=== Home ===", _app.Run( "back" ) );
        }

        [Fact]
        public void CoverSheetsAndPopupsShowPagesOnTop()
        {
            _app.Open( NavigationPage );

            Assert.Contains( "This is a cover sheet", _app.Tap( "[ Cover Sheet ]" ) );
            Assert.Contains( "Opened by sheet", _app.Tap( "[ Push Inside Sheet ]" ) );
            // A push inside the sheet stays inside it: back returns to the sheet, and Close Sheet
            // returns to the page below.
            Assert.Contains( "This is a cover sheet", _app.Run( "back" ) );
            Assert.Contains( "=== Navigation ===", _app.Tap( "[ Close Sheet ]" ) );

            var screen = _app.Tap( "[ Popup ]" );
            Assert.Contains( "=== popup ===", screen );
            Assert.Contains( "A popup page", screen );
            Assert.Contains( "=== Navigation ===", _app.Tap( "[ Close Popup ]" ) );
        }

        [Fact]
        public void PageForSignedInPeopleSendsAnonymousVisitorsToSignIn()
        {
            _app.Open( HomePage );
            _app.Tap( "[ Sign Out ]" );

            // Signed out, the protected page is replaced by the sign-in page.
            Assert.Contains( "=== Sign In ===", _app.Open( StaffOnlyPage ) );

            _app.Type( "Username", "anna" );

            // Entering the password is enough: the screen it returns already shows the protected
            // page.
            Assert.Contains( "Only signed-in people see this.", _app.Type( "Password", "anna-pass" ) );
        }

        [Fact]
        public void DeepLinksOpenTheirRoutesPage()
        {
            _app.Open( HomePage );
            _app.Tap( "[ Sign Out ]" );

            Assert.Contains( "Opened by deep", _app.Run( "link https://church.example/m/features/target/deep" ) );
            // A path with no matching route shows the not-found message, and back clears it.
            Assert.Contains( "Unable to find the page specified.", _app.Run( "link https://church.example/m/nowhere" ) );
            _app.Run( "back" );
            // This route's page needs a signed-in person, and the sign-out above means the link
            // ends on sign-in.
            Assert.Contains( "=== Sign In ===", _app.Run( "link https://church.example/m/members" ) );
        }

        [Fact]
        public void NewPackageAtResumeShowsTheTabbedShell()
        {
            try
            {
                var screen = Publish( "{ \"ApplicationType\": \"Tabbed\" }" );

                // The window's root page must now be a TabbedShell instance.
                Assert.IsType<TabbedShell>( Application.Current.Windows[0].Page );
                Assert.Contains( "tabs:", screen );
                Assert.Contains( "App Features", screen );
                // Both screens are joined, so "Push Target" may appear on either the tab or the
                // navigation page.
                Assert.Contains( "Push Target", _app.Tap( "App Features" ) + _app.Tap( "[ Navigation ]" ) );
            }
            finally
            {
                Publish( "{ \"ApplicationType\": \"Blank\" }" );
            }

            // Once Blank is published again, "show" must give the Home page.
            Assert.Contains( "=== Home ===", _app.Run( "show" ) );
        }

        [Fact]
        public void NewPackageAtResumeShowsTheFlyoutShell()
        {
            // Single quotes in the XAML let it sit inside the JSON string below without escaping.
            const string menu = "<CollectionView ItemsSource='{Binding MenuItems}' SelectionMode='Single'><CollectionView.ItemTemplate><DataTemplate><Label Text='{Binding Title}' /></DataTemplate></CollectionView.ItemTemplate></CollectionView>";

            try
            {
                Assert.Contains( "(menu)", Publish( $"{{ \"ApplicationType\": \"Flyout\", \"AppearanceSettings\": {{ \"FlyoutXaml\": \"{menu}\" }} }}" ) );

                Assert.Contains( "=== Menu ===", _app.Tap( "(menu)" ) );
                Assert.Contains( "=== App Features ===", _app.Tap( "App Features" ) );

                // A push keeps the pages below it, so back goes to the page that pushed.
                _app.Tap( "[ Navigation ]" );
                _app.Tap( "[ Push Target ]" );
                _app.Tap( "[ Push Target Again ]" );
                Assert.Contains( "Opened by push", _app.Run( "back" ) );
            }
            finally
            {
                Publish( "{ \"ApplicationType\": \"Blank\" }" );
            }

            // Back under Blank, the root page must be a BlankShell again.
            Assert.IsType<BlankShell>( Application.Current.Windows[0].Page );
        }

        [Fact]
        public void AppSwitcherStartsTheAppAgainstTheTypedServer()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( NavigationPage );

            Assert.Contains( "App Switcher", _app.Tap( "[ App Switcher ]" ) );
            _app.Type( "App ID", "twelve" );
            _app.Type( "API URL", _app.ServerUrl + "/api" );
            _app.Type( "API Key", "stub-api-key" );
            // A non-numeric App ID is refused and the switcher stays open.
            Assert.Contains( "App Switcher", _app.Tap( "[ Launch App ]" ) );

            _app.Type( "App ID", "12" );
            var screen = _app.Tap( "[ Launch App ]" );

            Assert.Contains( "=== Home ===", screen );
            // The launch keeps the typed API address, saves the key under "DemoApiKey" in the
            // "DemoMode" preferences, and starts with nobody signed in.
            Assert.Equal( _app.ServerUrl + "/api", AppState.Current.ApiUrl );
            Assert.Equal( "stub-api-key", Preferences.Get( "DemoApiKey", null, "DemoMode" ) );
            Assert.Null( AppState.Current.CurrentPerson );
        }

        /// <summary>
        /// Publishes changed package settings on the server, brings the app back to the front
        /// (where it checks for a new package and starts again), and returns the screen then.
        /// </summary>
        private string Publish( string settings )
        {
            using var client = new HttpClient();
            // Blocks on the post; EnsureSuccessStatusCode throws on a non-success status, so a
            // refused publish fails the test before any resume.
            client.PostAsync( _app.ServerUrl + "/admin/package", new StringContent( settings, Encoding.UTF8, "application/json" ) ).Result.EnsureSuccessStatusCode();

            return _app.Run( "resume" );
        }
    }
}
