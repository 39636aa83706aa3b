/*
 * Exercises the content screens through the shared app fixture, mostly by opening a page, acting
 * on it and checking the returned screen text. Two tests instead build or read views directly
 * through the device dispatcher, checking the labels an Html view creates. Tests that depend on
 * the user sign in themselves, and one signs out first, because the shared collection fixture can
 * keep a sign-in from an earlier test.
 */
using System.Text.RegularExpressions;
using IxroVo.Stubs.Device;
using IxroVo.UI.Views;

namespace IxroVo.Tests
{
    /// <summary>
    /// The content blocks: Content (Lava, dynamic content, callbacks, redirect), CollectionViewList,
    /// StructuredContentView, ContentCollectionView and DailyChallengeEntry.
    /// </summary>
    [Collection( "App" )]
    public class ContentTests
    {
        /// <summary>
        /// HomePage serves only as somewhere to go: to reach Sign Out, and to leave a page so it
        /// must load again when reopened.
        /// </summary>
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string DynamicContentPage = "707a56b7-5ca0-4cb0-9710-c908e3bf8574";

        private const string MembersGreetingPage = "af9d474f-ae2b-49f8-bbb4-e61eee94dae3";

        private const string SermonListPage = "04277c92-96e2-490d-b8b9-56670105cf94";

        /// <summary>
        /// The item parameter makes this open one fixed document.
        /// </summary>
        private const string LivingHopeDocument = "02e215f0-88de-4055-bbdd-f4ba034b433c?ItemGuid=44c35e16-846a-439f-8e26-92a9c411e49a";

        private const string ContentLibraryPage = "8392c79f-77b2-4a62-b713-77e7c6eae074";

        private const string ContentBySourcePage = "6b0f2e47-1c3d-4a8e-9f52-d7a4c81e3b96";

        private const string DailyChallengePage = "f0435104-3f04-47c8-822c-7a0eff6b53b7";

        private readonly AppFixture _app;

        public ContentTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void LavaContentMergesThePersonAndThePageParameters()
        {
            _app.SignIn( "anna", "anna-pass" );

            // The expected line holds the person's name in capitals and the Topic value from the
            // query string.
            Assert.Contains( "Lava: signed in as ANNA, Hope", _app.Open( DynamicContentPage + "?Topic=Hope" ) );
        }

        [Fact]
        public void DynamicContentAnswersCallbacksDirectActionsAndCommands()
        {
            var screen = _app.Open( DynamicContentPage );
            // The press count is read from the screen rather than assumed, so the later check
            // holds whatever value it starts from.
            var presses = int.Parse( Regex.Match( screen, @"pressed (\d+) times" ).Groups[1].Value );

            _app.Type( "Last greeted", "Mia" );
            Assert.Contains( "Hello Mia, welcome to Grace Hill.", _app.Tap( "[ Greet ]" ) );

            // Back returns from the greeting to the counter, where one press must add exactly one
            // and show the greeted name.
            _app.Tap( "[ Back ]" );
            Assert.Contains( $"pressed {presses + 1} times. Last greeted: Mia.", _app.Tap( "[ Press ]" ) );

            Assert.Contains( "=== Sermon List ===", _app.Tap( "[ Open the sermon list ]" ) );
        }

        [Fact]
        public void InitialContentRedirectsAnonymousVisitorsToSignIn()
        {
            _app.Open( HomePage );
            // Signing out first makes the visitor anonymous whatever an earlier test left signed
            // in.
            _app.Tap( "[ Sign Out ]" );

            Assert.Contains( "=== Sign In ===", _app.Open( MembersGreetingPage ) );

            _app.SignIn( "anna", "anna-pass" );

            Assert.Contains( "Welcome back, Anna.", _app.Open( MembersGreetingPage ) );
        }

        [Fact]
        public void CollectionViewListLoadsTheNextPageAtTheEndAndOpensTheItem()
        {
            var screen = _app.Open( SermonListPage );

            Assert.Contains( "Morning Prayer / A five-minute prayer to start the day.", screen );
            Assert.DoesNotContain( "Quiet Service", screen );

            // Scrolling to the end loads the next page and appends it; the Single check shows the
            // first page's items are not repeated.
            screen = _app.Tap( "(scroll to the end)" );

            Assert.Contains( "Quiet Service / Serving where nobody sees.", screen );
            Assert.Single( Regex.Matches( screen, "Living Hope /" ) );

            screen = _app.Tap( "Quiet Service /" );

            Assert.Contains( "=== Document ===", screen );
            Assert.Contains( "Serving where nobody sees.", screen );
        }

        [Fact]
        public void StructuredContentKeepsThePersonsNote()
        {
            _app.SignIn( "paul", "paul-pass" );
            Assert.Contains( "Be still, and know.", _app.Open( LivingHopeDocument ) );

            _app.Type( "My Notes:", "Call Erik on Friday" );
            // Leaving for another page forces the document to load again, so the note shown after
            // reopening is the stored one.
            _app.Open( HomePage );

            Assert.Contains( "editor \"Enter note\": Call Erik on Friday", _app.Open( LivingHopeDocument ) );
        }

        [Fact]
        public void ContentCollectionSearchesAndPagesTheItems()
        {
            var screen = _app.Open( ContentLibraryPage );

            // (?s) lets the dot cross line breaks, so the pattern checks the order of titles shown
            // on separate lines.
            Assert.Matches( "(?s)Hope in Hard Times.*Learning to Pray.*Living Hope", screen );
            Assert.DoesNotContain( "Morning Prayer", screen );

            screen = _app.Tap( "(scroll to the end)" );

            Assert.Matches( "(?s)Living Hope.*Morning Prayer.*Quiet Service.*Serving One Another", screen );
            Assert.Single( Regex.Matches( screen, "Hope in Hard Times" ) );

            // Typing into the search field narrows the list to the matching titles; the lower-case
            // term still finds titles written with a capital.
            screen = _app.Type( "icon: search", "hope" );

            Assert.Matches( "(?s)Hope in Hard Times.*Living Hope", screen );
            Assert.DoesNotContain( "Learning to Pray", screen );
        }

        [Fact]
        public void ContentCollectionSortsByTheChosenOrderAndFiltersByTopic()
        {
            _app.Open( ContentLibraryPage );
            _app.Tap( "(ContextMenuButton)" );
            _app.Tap( "[ Sort ]" );
            var screen = _app.Tap( "Newest" );

            // Newest order fills the first page with other items, leaving one title off it.
            Assert.Matches( "(?s)Quiet Service.*Serving One Another.*Hope in Hard Times", screen );
            Assert.DoesNotContain( "Living Hope", screen );

            _app.Tap( "(ContextMenuButton)" );
            _app.Tap( "[ Filter ]" );
            // Prayer is a topic option on the filter sheet; Done applies it to the list.
            _app.Tap( "Prayer" );
            screen = _app.Tap( "[ Done ]" );

            Assert.Matches( "(?s)Learning to Pray.*Morning Prayer", screen );
            Assert.DoesNotContain( "Quiet Service", screen );
        }

        [Fact]
        public void ContentCollectionGroupedBySourcePagesTheSelectedSource()
        {
            var screen = _app.Open( ContentBySourcePage );

            Assert.Matches( "(?s)Learning to Pray.*Living Hope", screen );
            // The grouped page first shows one source's items, each once, and scrolling brings in
            // the next.
            Assert.Single( Regex.Matches( screen, "Learning to Pray" ) );
            Assert.DoesNotContain( "Serving One Another", screen );

            screen = _app.Tap( "(scroll to the end)" );

            Assert.Matches( "(?s)Learning to Pray.*Living Hope.*Serving One Another", screen );
        }

        [Fact]
        public void DailyChallengeKeepsTheDaysProgress()
        {
            _app.SignIn( "paul", "paul-pass" );
            Assert.Contains( "Day 3: Listen", _app.Open( DailyChallengePage ) );

            _app.Tap( "Five quiet minutes" );
            // Marking the second of the day's items completes the day and raises the completed
            // count to one.
            var screen = _app.Tap( "Read 1 Kings 19:11-13" );

            Assert.Contains( "Well done, this day is complete.", screen );
            Assert.Contains( "1 days completed", screen );

            screen = _app.Open( DailyChallengePage );

            // Reopening still shows both items marked done, so the progress was stored.
            Assert.Equal( 2, Regex.Matches( screen, "Done: True" ).Count );
        }

        [Fact]
        public void DailyChallengeItemWithAnInputIsDoneOnlyWithAValue()
        {
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( DailyChallengePage );

            // Catch up opens an earlier day, whose last item takes a typed answer.
            Assert.Contains( "Day 1: Give thanks", _app.Tap( "[ Catch up on" ) );
            // Without a value, marking the item does not make it done.
            Assert.DoesNotContain( "Done: True", TapLastMark() );

            _app.Type( "Name three gifts", "Rain, bread, friends" );

            Assert.Single( Regex.Matches( TapLastMark(), "Done: True" ) );
        }

        [Fact]
        public void HtmlKeepsTheTextAroundAnImage()
        {
            // Invoke runs the lambda through the device dispatcher and returns the label texts to
            // the test.
            var texts = DeviceDispatcher.Current.Invoke( () =>
            {
                var html = new Cms.Html
                {
                    Text = "<p>before <img src=\"/photo.png\"/> after</p>",
                    BindingContext = new object()
                };

                // Each SpanLabel's text is trimmed, so the spaces beside the image do not matter;
                // the image must split the paragraph into one label before it and one after.
                return html.GetVisualTreeDescendants().OfType<SpanLabel>().Select( l => l.FormattedText.ToString().Trim() ).ToList();
            } );

            Assert.Equal( new[] { "before", "after" }, texts );
        }

        /// <summary>
        /// Taps the last item's "Mark done / undone" button.
        /// </summary>
        private string TapLastMark()
        {
            // The listed screen numbers each control in brackets; the last Mark button's number is
            // taken and tapped through the fixture's command form. Last throws when no such button
            // is shown.
            var number = Regex.Matches( _app.Host.Show(), @"\[(\d+)\] \[ Mark done / undone \]" ).Last().Groups[1].Value;

            return _app.Run( $"tap {number}" );
        }
    }
}
