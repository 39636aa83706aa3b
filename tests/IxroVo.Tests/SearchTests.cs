/*
 * Exercises the two search blocks through the shared app fixture, typing into the box marked by
 * its search icon and checking the text of the screen that comes back. The "App" collection makes
 * these tests share one fixture and run one after another against the same app.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// The search blocks: Search (with its history) and SmartSearch.
    /// </summary>
    [Collection( "App" )]
    public class SearchTests
    {
        private const string SearchPage = "de12c714-43cf-4cdd-8e77-ac5c85fc1702";

        private const string SmartSearchPage = "5e6916b9-fdc0-488c-a570-80ed08dab153";

        private readonly AppFixture _app;

        public SearchTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void SearchFindsPeopleAndKeepsTheChosenOneInTheHistory()
        {
            _app.Open( SearchPage );
            var screen = _app.Type( "icon: search", "okafor" );

            Assert.Contains( "Ruth Okafor", screen );
            Assert.Contains( "Sam Okafor", screen );
            Assert.DoesNotContain( "Anna Berg", screen );

            // Keeping a result stores it in the search history for later empty queries.
            _app.Tap( "[ Keep in history ]" );
            // With an empty query the screen shows the history instead of results, which should
            // hold Ruth but not Sam.
            screen = _app.Type( "icon: search", string.Empty );

            Assert.Contains( "Ruth Okafor", screen );
            Assert.DoesNotContain( "Sam Okafor", screen );
        }

        [Fact]
        public void SearchRunsForTheSearchPageParameter()
        {
            // The search parameter on the page address runs the query as soon as the page opens,
            // with no typing.
            var screen = _app.Open( SearchPage + "?search=okafor" );

            Assert.Contains( "Ruth Okafor", screen );
            Assert.Contains( "Sam Okafor", screen );
        }

        [Fact]
        public void SmartSearchFindsPeopleAndGroups()
        {
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( SmartSearchPage );
            var screen = _app.Type( "icon: search", "erik" );

            Assert.Contains( "Erik Berg / erik@example.org", screen );
            Assert.Contains( "Spouse: Anna", screen );
            Assert.Contains( "555-0177", screen );

            // Switching the mode dropdown from Name to Group makes the same box match groups, so
            // "team" finds a group and no people.
            _app.Tap( "Name / icon: chevron-down" );
            _app.Tap( "Group" );
            screen = _app.Type( "icon: search", "team" );

            Assert.Contains( "Worship Team / Serving Teams", screen );
            Assert.DoesNotContain( "Erik Berg", screen );
        }
    }
}
