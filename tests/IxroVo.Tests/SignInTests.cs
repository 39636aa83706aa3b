namespace IxroVo.Tests
{
    /// <summary>
    /// Sign in and sign out.
    /// </summary>
    [Collection( "App" )]
    public class SignInTests
    {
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
    }
}
