namespace IxroVo.Tests
{
    /// <summary>
    /// The Bible reader, browser (with its book and chapter picker) and audio, against the Bible API
    /// the server stand-in answers.
    /// </summary>
    [Collection( "App" )]
    public class BibleTests
    {
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string BiblePage = "2c595b51-4429-40b5-b86d-40bbdfe9d964";

        private readonly AppFixture _app;

        public BibleTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void ReaderShowsTheReadingAndRecordsIt()
        {
            var screen = _app.Open( BiblePage );

            // Verse numbers render as superscript digits and run on within one paragraph under the
            // reading's title.
            Assert.Contains( "John 3:16-17\n  For God So Loved the World\n  ¹⁶ For God so loved the world,", screen );
            Assert.Contains( "life. ¹⁷ For God sent not his Son", screen );
            Assert.Contains( "Scripture from the King James Version, in the public domain.", screen );

            // The server's Interactions are read only after the app has moved on to the home page,
            // and the reading's reference is the component name checked for.
            _app.Open( HomePage );
            Assert.Contains( "\"ChannelGuid\":\"45b6c8cd-5016-4fcf-9aed-a7eecfe00c5e\",\"ChannelId\":null,\"ComponentName\":\"John 3:16-17\"", CommandTests.ServerData( _app, "Interactions" ).ToJsonString() );
        }

        [Fact]
        public void BrowserMovesToTheNextChapterAndThePickedOne()
        {
            _app.Open( BiblePage );

            var screen = _app.Tap( "[ Next Chapter ]" );
            Assert.Contains( "Browsing John 4", screen );
            Assert.Contains( "²⁴ God is a Spirit", screen );

            _app.Tap( "[ Choose Chapter ]" );
            _app.Tap( "Romans" );
            // The picker's chapter items are numbered, so the line ending in "] 8" is found and
            // its number is taken from before the closing bracket.
            var chapter = _app.Host.Show().Split( '\n' ).First( l => l.EndsWith( "] 8" ) );
            screen = _app.Host.Command( "tap " + chapter.Trim().Split( ']' )[0].TrimStart( '[' ) );
            Assert.Contains( "Browsing Romans 8", screen );
            Assert.Contains( "²⁸ And we know that all things work together for good", screen );
        }

        [Fact]
        public void AudioPlaysTheReadingFromTheBibleApi()
        {
            _app.Open( BiblePage );
            var output = new StringWriter();
            var console = Console.Out;
            // The device host prints what the audio player is told to play, so console output is
            // captured, and the finally restores it even when the tap's assertion fails.
            Console.SetOut( output );

            try
            {
                Assert.Contains( "icon: pause", _app.Tap( "icon: play" ) );
            }
            finally
            {
                Console.SetOut( console );
            }

            Assert.Contains( $">> audio: play {_app.ServerUrl}/bible/api/Bible/listen/Psalm 23.1-3 from 0 s of 3 s", output.ToString() );
        }
    }
}
