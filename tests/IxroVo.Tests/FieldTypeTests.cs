/*
 * Tests of the field type editors and filters: each fills controls through the fixture, taps
 * Apply, Save or Search, and checks the screen along with the values the server stored. Values
 * reads the server's "Workflows" data through CommandTests.ServerData and picks the single entry
 * whose Name matches, so each test types its own applicant name to tell its submission apart.
 * Where a signed-in person is needed, sign-in happens only when AppState has no current person,
 * since the shared fixture may still have one from an earlier test. The filter test also reopens
 * the group finder and calendar filter views to check that the chosen values are shown again.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace IxroVo.Tests
{
    /// <summary>
    /// The field types (edit controls of a workflow form, the attribute value editor of server content, the
    /// group finder's attribute filters) and the filters of the calendar's filter view.
    /// </summary>
    [Collection( "App" )]
    public class FieldTypeTests
    {
        private const string VolunteerPage = "b7e4c2a9-3f61-4d8e-a5c0-9e2f7d1b6a38";

        private const string ServingDaysPage = "d9a6e4cb-5183-4fa0-b7e2-c0419f3d8c5a";

        private const string FinderPage = "33172c14-48f9-440b-9ab5-dc8f936715c9";

        private const string CalendarViewPage = "43d2e3af-e12a-423b-9e74-15b6a53eaee1";

        private readonly AppFixture _app;

        public FieldTypeTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void TextTypesCheckTheInputAndSendWhatWasTyped()
        {
            _app.Open( VolunteerPage );
            _app.Type( "Email", "not-an-email" );
            _app.Type( "Age", "3x" );
            // Full Name is left empty, the email has no valid form and the age is not a whole
            // number, so all three messages must appear together.
            var screen = _app.Tap( "[ Apply ]" );

            Assert.Contains( "Full Name is required.", screen );
            Assert.Contains( "Email is not valid.", screen );
            Assert.Contains( "Age must be a valid integer.", screen );

            _app.Type( "Full Name", "Ruth Mbeki" );
            _app.Type( "Email", "ruth@example.org" );
            _app.Type( "Mobile Phone", "5551234" );
            _app.Type( "Website", "ruth.example.org" );
            _app.Type( "About You", "I love to cook." );
            _app.Type( "Age", "34" );
            _app.Type( "Hours per Week", "1.5" );
            _app.Type( "Monthly Pledge", "12.50" );
            _app.Select( "Ministry", "Children" );

            // This message means the input passed validation and the confirmation form came up.
            Assert.Contains( "Please check your choices.", _app.Tap( "[ Apply ]" ) );

            var values = Values( "Ruth Mbeki" );
            // Each stored value must match the typed text exactly: "12.50" keeps its trailing zero
            // and the website gets no added scheme.
            Assert.Equal( "ruth@example.org|5551234|ruth.example.org|I love to cook.|34|1.5|12.50",
                string.Join( "|", new[] { "Email", "Phone", "Website", "About", "Age", "Hours", "Pledge" }.Select( k => ( string ) values[k] ) ) );
        }

        [Fact]
        public void PickersSendTheChosenValuesAndShowThemBack()
        {
            // Signs in only when no person is current, keeping anyone an earlier test left signed
            // in.
            if ( AppState.Current.CurrentPerson == null )
            {
                _app.SignIn( "anna", "anna-pass" );
            }

            _app.Open( VolunteerPage );
            _app.Type( "Full Name", "Lydia Purple" );
            _app.Type( "Start Date", "2027-01-10" );
            _app.Select( "Preferred Day", "Wednesday" );
            // The chevron opens the multi-select list of days; the two checkboxes are ticked and
            // Done closes the list.
            _app.Tap( "icon: chevron-down" );
            _app.TapNear( "Monday", "checkbox", true );
            _app.TapNear( "Friday", "checkbox", true );
            _app.Tap( "[ Done ]" );
            _app.Select( "Background Check", "Completed" );
            _app.Select( "Campus", "North Campus" );
            _app.Select( "Ministry", "Worship Team" );
            _app.TapNear( "Singing", "switch" );
            _app.TapNear( "Cooking", "switch" );
            _app.Select( "T-Shirt Size", "Medium" );
            // The person picker searches "paul" and the circle icon picks the result, which the
            // form then shows as "person: ..." text.
            _app.Tap( "person: Select Individual" );
            _app.TypeInto( "Search individuals", "paul" );
            _app.Tap( "icon: circle" );

            // The second form shows the same fields with the values the server stored.
            var screen = _app.Tap( "[ Apply ]" );

            Assert.Contains( "date: 2027-01-10", screen );
            Assert.Contains( "\"\": Wednesday", screen );
            Assert.Contains( "Monday, Friday", screen );
            Assert.Contains( "\"\": Completed", screen );
            Assert.Contains( "\"\": North Campus", screen );
            Assert.Contains( "\"\": Worship Team", screen );
            // Both switches must read on, each on the line right after its own label.
            Assert.Matches( @"Singing\n\s*\[\d+\] switch: on\n\s*Cooking\n\s*\[\d+\] switch: on", screen );
            Assert.Contains( "\"\": Medium", screen );
            Assert.Contains( "person: Paul Otieno", screen );

            var values = Values( "Lydia Purple" );
            Assert.StartsWith( "2027-01-10T00:00:00", ( string ) values["StartDate"] );
            // Choices are stored as their values, not their labels: Wednesday becomes 3 and
            // Monday, Friday becomes "1,5" (DayOfWeek numbering), Completed becomes True, the
            // campus a GUID, Worship Team "music" and Singing, Cooking "sing,cook".
            Assert.Equal( "3|1,5|True|0329806b-b8b8-496a-ba9c-37da00b82f6f|music|sing,cook",
                string.Join( "|", new[] { "PreferredDay", "AvailableDays", "BackgroundCheck", "Campus", "Ministry", "Skills" }.Select( k => ( string ) values[k] ) ) );
            // The shirt size and the reference person are stored as JSON text, so each is parsed
            // again to read its "Value" GUID.
            Assert.Equal( "c1a3e0b2-6f0d-4b7e-9c11-2a6d3e4f5a02", ( string ) JsonNode.Parse( ( string ) values["ShirtSize"] )["Value"] );
            Assert.Equal( "5aba55ee-1dd0-4d4b-bfea-1389d1aaf08e", ( string ) JsonNode.Parse( ( string ) values["Reference"] )["Value"] );

            Assert.Contains( "Thank you, Lydia Purple.", _app.Tap( "[ Confirm ]" ) );
        }

        [Fact]
        public void AttributeValueEditorKeepsTheValueOfItsField()
        {
            // The editor opens showing its stored day, Sunday.
            Assert.Contains( "Sunday / icon: chevron-down", _app.Open( ServingDaysPage ) );

            _app.Tap( "icon: chevron-down" );
            // Sunday is unticked and Wednesday ticked, leaving day 3 alone, which is why the saved
            // text reads "days 3".
            _app.TapNear( "Sunday", "checkbox", true );
            _app.TapNear( "Wednesday", "checkbox", true );
            _app.Tap( "[ Done ]" );
            // The text "Ushers" is stored as "usher", so the field keeps its value and not the
            // text shown.
            _app.TypeInto( "Greeters | Ushers", "Ushers" );

            Assert.Contains( "Saved: days 3, team usher.", _app.Tap( "[ Save ]" ) );
        }

        [Fact]
        public void FiltersNarrowTheListsAndComeBackSet()
        {
            if ( AppState.Current.CurrentPerson == null )
            {
                _app.SignIn( "anna", "anna-pass" );
            }

            // The group finder's Topic attribute filter (a single-select field type's switch list).
            if ( !_app.Open( FinderPage ).Contains( "[ Search ]" ) )
            {
                _app.Tap( "[  ]" );
            }

            // The blank day (choice 1): the person's last search may have kept one.
            _app.Select( "Day of Week", "1" );
            _app.TapNear( "Prayer", "switch" );
            var screen = _app.Tap( "[ Search ]" );

            Assert.Contains( "Thursday Men's Prayer", screen );
            Assert.DoesNotContain( "Tuesday Bible Study", screen );
            Assert.DoesNotContain( "Young Families", screen );

            _app.Open( FinderPage );
            // Opening the finder again and showing its form must find Prayer still switched on.
            Assert.Matches( @"Prayer\n\s*\[\d+\] switch: on", _app.Tap( "[  ]" ) );

            // The calendar's filter view: a campus leaves out the other campus's events, not those of no campus.
            var month = DateTime.Today.AddMonths( 1 );
            var first = new DateTime( month.Year, month.Month, 1 );
            // Days of the third week: the one-off events fall in the first two weeks at most.
            int Day( DayOfWeek day ) => first.AddDays( ( ( int ) day - ( int ) first.DayOfWeek + 7 ) % 7 + 14 ).Day;
            _app.Open( CalendarViewPage );
            // Selects next month in the month strip, using the same whole-line match as TapLine in
            // EventTests.
            _app.Host.Command( $"tap {Regex.Match( _app.Host.Show(), $@"\[(\d+)\] {month:MMM}\n" ).Groups[1].Value}" );
            _app.Tap( "[  ]" );
            _app.Select( "Campus", "North Campus" );
            screen = _app.Tap( "[ Apply ]" );

            // Under North Campus the Wednesday loses its dots, while the Tuesday and the Sunday
            // keep theirs.
            Assert.DoesNotMatch( $@"\] {Day( DayOfWeek.Wednesday )}\n\s*dots", screen );
            Assert.Matches( $@"\] {Day( DayOfWeek.Tuesday )}\n\s*dots", screen );
            Assert.Matches( $@"\] {Day( DayOfWeek.Sunday )}\n\s*dots", screen );
            // Reopening the filter view must show North Campus still chosen; back then leaves the
            // filter view.
            Assert.Contains( "\"\": North Campus", _app.Tap( "[  ]" ) );
            _app.Run( "back" );
        }

        /// <summary>
        /// Gets the values the server stored for the volunteer application of the name.
        /// </summary>
        private JsonNode Values( string name )
        {
            // Single throws when no stored workflow has the name, or when more than one does.
            return CommandTests.ServerData( _app, "Workflows" ).AsObject()
                .Select( w => w.Value["Values"] )
                .Single( v => ( string ) v["Name"] == name );
        }
    }
}
