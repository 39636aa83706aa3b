/*
 * Drives the connection screens through the shared app fixture: each test opens a page constant,
 * taps, selects and types through the fixture, and checks the screen text each step returns.
 * Because the class is in the xUnit "App" collection, all its tests share one fixture instance and
 * do not run in parallel with other tests of that collection, so screen and server state can carry
 * from test to test. xUnit builds a new class instance for each test, so the constructor signs in
 * again before every test.
 */
using System.Text.RegularExpressions;

namespace IxroVo.Tests
{
    /// <summary>
    /// The connection blocks: types, opportunities, requests, request detail and new request.
    /// </summary>
    [Collection( "App" )]
    public class ConnectionTests
    {
        /// <summary>
        /// Each page constant is passed to Open either as it stands or with a query string;
        /// OpportunitiesPage and GreeterRequestsPage carry a fixed parameter that pins the list to
        /// one parent record.
        /// </summary>
        private const string TypesPage = "bbc255a9-30ce-4dbf-b8fe-51333eb3cd30";

        private const string OpportunitiesPage = "62f2825a-a218-4b6c-bd48-9a16b7241030?ConnectionTypeGuid=e60a639b-808f-4b38-a40a-d11115298814";

        private const string GreeterRequestsPage = "39009674-b2a5-42d3-84fc-f4eb4e8c24eb?ConnectionOpportunityGuid=f4ec883a-e85c-45ff-bc3a-ba5a370c3ff4";

        /// <summary>
        /// RequestPage and AddRequestPage end in an empty parameter value, so callers append the
        /// identifier of the request or requester; one test opens AddRequestPage as it stands and
        /// picks the requester on the form instead.
        /// </summary>
        private const string RequestPage = "2dd00d7c-406c-495c-8f12-1c4ad2927e3a?ConnectionRequestGuid=";

        private const string AddRequestPage = "29e8a2e8-eb8f-4b79-a57b-38880a56345a?RequesterId=";

        private readonly AppFixture _app;

        public ConnectionTests( AppFixture app )
        {
            _app = app;
            // The constructor runs before each test, so every test in this class starts with the
            // same signed-in user.
            _app.SignInAs( "paul" );
        }

        [Fact]
        public void TypeListLeadsToTheOpportunitiesOfTheType()
        {
            _app.Open( TypesPage );
            // The text is only the start of the item, so the count in parentheses after the type
            // name need not be known.
            var screen = _app.Tap( "[ Serving (" );

            Assert.Contains( "=== Connection Opportunities ===", screen );
            Assert.Contains( "Greeter Team: Welcome people at the doors on Sunday.", screen );
            // An opportunity of another type must be absent, which shows the list is limited to
            // the tapped type.
            Assert.DoesNotContain( "Join a Small Group", screen );
        }

        [Fact]
        public void OpportunityListLeadsToTheRequestsOfTheOpportunity()
        {
            _app.Open( OpportunitiesPage );
            var screen = _app.Tap( "[ Worship Team:" );

            Assert.Contains( "=== Connection Requests ===", screen );
            // The trailing newline means the name must end its line, so a longer text that merely
            // starts with it does not match.
            Assert.Contains( "Worship Team\n", screen );
        }

        [Fact]
        public void RequestListFiltersSortsAndPages()
        {
            var screen = _app.Open( GreeterRequestsPage );

            // Before the filter changes, the request in the future follow-up state is not listed.
            Assert.DoesNotContain( "Anna Berg: FutureFollowUp", screen );

            // The button with an empty label opens the menu that offers Filter here and Sort
            // further down.
            _app.Tap( "[  ]" );
            _app.Tap( "[ Filter ]" );
            // Both taps toggle options on the filter sheet; Done applies them and returns the
            // list.
            _app.Tap( "Only My Connections" );
            _app.Tap( "Future Follow-up" );
            screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "[ Anna Berg: FutureFollowUp, Contacted (", screen );
            // Show More appears because the filtered results exceed one page; tapping it appends
            // the next page, which holds a request in another state.
            Assert.Contains( "[ Show More ]", screen );
            Assert.Contains( "Ruth Okafor: Active, Contacted (", _app.Tap( "[ Show More ]" ) );

            _app.Tap( "[  ]" );
            _app.Tap( "[ Sort ]" );
            // Sorting by requestor descending brings the later name onto the first page and pushes
            // the earlier one off it.
            screen = _app.Tap( "Requestor (Descending)" );

            Assert.Contains( "[ Ruth Okafor:", screen );
            Assert.DoesNotContain( "[ Anna Berg:", screen );

            // The saved sort applies when the list opens again.
            screen = _app.Open( GreeterRequestsPage );

            Assert.Contains( "[ Ruth Okafor:", screen );
            Assert.DoesNotContain( "[ Anna Berg:", screen );
        }

        [Fact]
        public void EditingARequestSavesItsNewState()
        {
            _app.Open( RequestPage + "4914463a-fbbd-49ce-b0ee-36c121f85f84" );
            _app.Tap( "[ Edit ]" );

            // The connectors follow the campus.
            Assert.Contains( "(choices:   | Anna Berg)", _app.Select( "Campus", "North Campus" ) );

            // Both taps choose options on the edit form, and the follow-up date is typed in
            // year-month-day form.
            _app.Tap( "Contacted" );
            _app.Tap( "Future Follow Up" );
            _app.Type( "Follow Up Date", "2030-01-15" );
            var screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "=== Connection Request ===", screen );
            // The campus is expected on the line right after the state, so this one check covers
            // both saved values.
            Assert.Contains( "Future Follow Up\n  North Campus", screen );
            Assert.Contains( "Status\n  Contacted", screen );
        }

        [Fact]
        public void EditingARequestOffersTheGroupsOfTheCampusChosenLast()
        {
            _app.Open( RequestPage + "50b34473-d89d-4966-afef-8f10d58baeae" );
            var screen = _app.Tap( "[ Edit ]" );

            // Before a campus is chosen the form offers no placement group; choosing the campus
            // makes its group appear.
            Assert.DoesNotContain( "Placement Group", screen );

            Assert.Contains( "Placement Group", _app.Select( "Campus", "Main Campus" ) );

            // Cancel leaves the edit form without saving the campus change.
            _app.Tap( "[ Cancel ]" );
        }

        [Fact]
        public void ActivitiesAreAddedChangedAndDeleted()
        {
            _app.Open( RequestPage + "8d7c80e0-4678-4e0d-9dec-e84b491e78fd" );
            // One activity goes through its whole life: added with a type and note, edited by
            // tapping its note, then deleted through the swipe action.
            _app.Tap( "[ Add Activity ]" );
            _app.Select( "Activity Type", "Phone Call" );
            _app.Type( "Note", "Called about Tuesdays." );
            var screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "Phone Call: Called about Tuesdays.", screen );

            _app.Tap( "Called about Tuesdays." );
            _app.Type( "Note", "Called twice." );
            screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "Phone Call: Called twice.", screen );

            // The swipe action is found by its trash icon, and Delete confirms it.
            _app.Tap( "swipe: icon: trash-alt" );
            screen = _app.Tap( "[ Delete ]" );

            Assert.DoesNotContain( "Called twice.", screen );
        }

        [Fact]
        public void ConnectingNeedsTheManualRequirement()
        {
            _app.Open( RequestPage + "5ff2cc9c-b59b-41a2-bd59-717696da963e" );
            // The first Connect is refused with a message, since a manual requirement of the
            // placement group is still unmet.
            var screen = _app.Tap( "[ Connect ]" );

            Assert.Contains( "its placement group's requirements are not met.", screen );

            _app.Tap( "[ OK ]" );
            // Tapping the requirement marks it met, so the second Connect succeeds and the Connect
            // button is gone.
            _app.Tap( "Background Check" );
            screen = _app.Tap( "[ Connect ]" );

            Assert.Contains( "Connected\n  Main Campus", screen );
            Assert.DoesNotContain( "[ Connect ]", screen );
        }

        [Fact]
        public void TransferMovesTheRequestWithTheChosenStatusAndNote()
        {
            _app.Open( RequestPage + "7d6460b8-69dd-4346-a2cc-c87b715d1e28" );
            // Transfer is reached through the empty-labelled menu button; the chosen status and
            // note show up on the request and in a Transferred activity naming both opportunities.
            _app.Tap( "[  ]" );
            _app.Tap( "[ Transfer ]" );
            _app.Select( "Status", "Contacted" );
            _app.Type( "Note", "Would rather sing." );
            var screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "Worship Team\n", screen );
            Assert.Contains( "Status\n  Contacted", screen );
            Assert.Contains( "Transferred: Transferred from Greeter Team to Worship Team. Would rather sing.", screen );
        }

        [Fact]
        public void LaunchingAWorkflowOpensItsForm()
        {
            _app.Open( RequestPage + "4914463a-fbbd-49ce-b0ee-36c121f85f84" );
            // The workflow button asks for confirmation first; only Yes launches it and opens its
            // form.
            _app.Tap( "[ Prayer Request ]" );
            var screen = _app.Tap( "[ Yes ]" );

            Assert.Contains( "=== Prayer Request ===", screen );
        }

        [Fact]
        public void AddingARequestCreatesItForTheRequester()
        {
            _app.Open( AddRequestPage + "06801afd-a0a7-468e-916b-5ab168fcd6be" );
            // Each select narrows the next: type, then opportunity, then campus, whose choice
            // limits the placement groups offered.
            _app.Select( "Type", "Small Groups" );
            _app.Select( "Opportunity", "Join a Small Group" );
            var screen = _app.Select( "Campus", "North Campus" );

            // The choices begin with an empty entry, so no group is set until one is picked.
            Assert.Contains( "choices:   | Men's Breakfast)", screen );

            _app.Select( "Placement Group", "Men's Breakfast" );
            _app.Type( "Comments", "Mornings suit me." );
            screen = _app.Tap( "[ Save ]" );

            Assert.Contains( "=== Connection Request ===", screen );
            Assert.Contains( "Join a Small Group\n", screen );
            Assert.Contains( "Erik Berg\n", screen );
            Assert.Contains( "Men's Breakfast\n", screen );
            Assert.Contains( "Mornings suit me.", screen );
        }

        [Fact]
        public void AddingARequestForARequesterPickedTwiceShowsTheFormOnce()
        {
            // No identifier follows the parameter, so the requester is picked on the form, first
            // one person and then another.
            _app.Open( AddRequestPage );
            _app.Tap( "person: Select Individual" );
            _app.TypeInto( "Search individuals", "Ruth" );
            _app.Tap( "icon: circle" );
            _app.Tap( "person: Ruth Okafor" );
            _app.TypeInto( "Search individuals", "Erik" );
            var screen = _app.Tap( "icon: circle" );

            Assert.Contains( "person: Erik Berg", screen );
            // With Multiline, ^ and $ match at each line, so this counts lines holding only the
            // Type label; exactly one means picking again did not add a second form.
            Assert.Single( Regex.Matches( screen, @"^\s*Type$", RegexOptions.Multiline ) );
        }

        [Fact]
        public void AddingARequestForAnUnknownRequesterShowsTheErrorOnTheForm()
        {
            Assert.Contains( "The requester was not found.", _app.Open( AddRequestPage + "00000000-0000-0000-0000-000000000000" ) );
            // Closing the error leaves the form in place with its Save button.
            Assert.Contains( "[ Save ]", _app.Tap( "window-close" ) );
        }

        [Fact]
        public void AddingARequestOffersOnlyTheRolesOfTheGroupsType()
        {
            _app.Open( AddRequestPage + "06801afd-a0a7-468e-916b-5ab168fcd6be" );
            _app.Select( "Type", "Small Groups" );
            _app.Select( "Opportunity", "Join a Small Group" );
            var screen = _app.Select( "Placement Group", "Men's Breakfast" );

            // Only roles of the chosen group's type are offered, so a role of another group type
            // must be absent.
            Assert.DoesNotContain( "Usher", screen );
        }

        [Fact]
        public void AddingARequestNeedsAnOpportunityAndTheRequiredAnswers()
        {
            _app.Open( AddRequestPage + "f0eea424-b5c0-4c45-83e3-ab50a9bee3fc" );
            _app.Select( "Type", "Serving" );
            // Saving without an opportunity keeps the add screen open.
            var screen = _app.Tap( "[ Save ]" );

            Assert.Contains( "=== Add Connection Request ===", screen );

            _app.Select( "Opportunity", "Greeter Team" );

            // The campus's default connector is chosen.
            Assert.Contains( "picker \"\": Anna Berg", _app.Select( "Campus", "North Campus" ) );

            screen = _app.Tap( "[ Save ]" );

            // With an opportunity and campus set, saving still stops on a required answer left
            // empty.
            Assert.Contains( "Availability is required.", screen );
        }
    }
}
