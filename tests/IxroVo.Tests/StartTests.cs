namespace IxroVo.Tests
{
    /// <summary>
    /// The start: launch packet, package download, the shell and the home page from the package.
    /// </summary>
    [Collection( "App" )]
    public class StartTests
    {
        private readonly AppFixture _app;

        public StartTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void StartShowsTheHomePageOfThePackage()
        {
            _app.Host.AttemptApplicationStart();
            var screen = _app.Run( "show" );

            Assert.Null( _app.Host.StartError );
            Assert.Contains( "=== Home ===", screen );
            Assert.Contains( "Welcome to Grace Hill Church", screen );
        }
    }
}
