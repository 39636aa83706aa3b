/*
 * Checks sign-in and sign-out through the shared fixture, reading the outcome from the local
 * AppState.Current and, where the server side matters, from the launch packet ApplicationApi
 * returns. The external cases put a provider identity in an environment variable before tapping
 * that provider's button, and expect the person whose email it names to be signed in.
 */
using IxroVo.RestServices;

namespace IxroVo.Tests
{
    /// <summary>
    /// Sign in and sign out.
    /// </summary>
    [Collection( "App" )]
    public class SignInTests
    {
        private const string LoginPage = "583ccc97-e73a-4e10-9f9b-595bb00c9101";

        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private readonly AppFixture _app;

        public SignInTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void SignInStoresThePerson()
        {
            _app.SignIn( "anna", "anna-pass" );

            Assert.Equal( "Anna", AppState.Current.CurrentPerson?.FirstName );
        }

        [Fact]
        public void SignInRefusesAWrongPasswordAndAnEmptyUsername()
        {
            var screen = _app.SignIn( "anna", "wrong-pass" );

            Assert.Contains( "The username or password is not correct.", screen );

            _app.Open( LoginPage );
            // Typing only a password on a freshly opened login page leaves the username empty,
            // which raises the required message.
            screen = _app.Type( "Password", "anna-pass" );

            Assert.Contains( "Username is required.", screen );
        }

        [Theory]
        [InlineData( "[ Sign in with Auth0 ]", "AUTH0_IDENTITY", "sub=auth0|41;email=tova@example.org;given_name=Tova;family_name=Lind", "tova@example.org" )]
        [InlineData( "[ Sign in with Microsoft ]", "ENTRA_IDENTITY", "sub=e-42;preferred_username=uma@example.org;given_name=Uma;family_name=Reed", "uma@example.org" )]
        public void ExternalSignInSignsInThePersonTheProviderNames( string button, string setting, string identity, string email )
        {
            // The identity is semicolon-separated key=value pairs, and its email entry should
            // become the signed-in person's email.
            Environment.SetEnvironmentVariable( setting, identity );
            _app.Open( LoginPage );
            _app.Tap( button );

            Assert.Equal( email, AppState.Current.CurrentPerson?.Email );
        }

        [Fact]
        public void SignOutForgetsThePerson()
        {
            _app.SignIn( "paul", "paul-pass" );
            // Result blocks on the call, so the server's view of the session is checked as well as
            // the local state.
            Assert.Equal( "Paul", ApplicationApi.GetLaunchPacket().Result.CurrentPerson?.FirstName );

            _app.Open( HomePage );
            _app.Tap( "[ Sign Out ]" );

            // Both the local state and the server must drop the person, so a sign-out that clears
            // only one side fails here.
            Assert.Null( AppState.Current.CurrentPerson );
            Assert.Null( ApplicationApi.GetLaunchPacket().Result.CurrentPerson );
        }

        [Fact]
        public void ExternalSignInTheServerRefusesKeepsThePersonAndThePage()
        {
            _app.SignIn( "anna", "anna-pass" );
            // Unlike the accepted identities this one has no sub entry; the refused attempt must
            // leave the earlier Anna session in place.
            Environment.SetEnvironmentVariable( "AUTH0_IDENTITY", "email=nia@example.org;given_name=Nia" );
            _app.Open( LoginPage );

            Assert.Contains( "There was an error processing your login.", _app.Tap( "[ Sign in with Auth0 ]" ) );
            Assert.Equal( "Anna", AppState.Current.CurrentPerson?.FirstName );
            // Closing the error dialog must return to the sign-in page rather than leave it.
            Assert.Contains( "=== Sign In ===", _app.Tap( "window-close" ) );
        }
    }
}
