/*
 * UI tests for the event blocks, driven through the shared AppFixture: each test opens a page by
 * its GUID, taps controls by their rendered label and matches text in the returned screen. The
 * calendar tests work on next month, so the expected month names, weekday headings and day numbers
 * are derived from today's date with Weekday. The live experience test reads the "taking part"
 * count from the list page, joins, and then reads the count from the server through ContentAsync,
 * not from the app, to see it rise by one and fall back after back navigation.
 */
using System.Text.RegularExpressions;

namespace IxroVo.Tests
{
    /// <summary>
    /// The event blocks: CalendarEventList, CalendarView (with its filter), InteractiveExperienceOccurrences and LiveExperience.
    /// </summary>
    [Collection( "App" )]
    public class EventTests
    {
        private const string CalendarPage = "a3f2b719-a90e-471c-8bef-9a2e06c78b40";

        private const string CalendarViewPage = "43d2e3af-e12a-423b-9e74-15b6a53eaee1";

        private const string ExperiencesPage = "957110b6-e954-4915-8af4-d044e2dacb81";

        private const string ExperiencesBlock = "f1eb2668-1337-4f66-86be-72b8b2c1b575";

        private const string MainCampus = "d512653e-4579-4167-a734-e1b88877457b";

        /// <summary>
        /// One fixture instance is shared by every class in the "App" collection, so app state such
        /// as the current page or signed-in person can carry over from an earlier test.
        /// </summary>
        private readonly AppFixture _app;

        public EventTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void CalendarEventListShowsTheMonthsEventsAndAddsOneToTheCalendar()
        {
            // Next month, because one tap on chevron-right moves the list forward a single month
            // from where it opens.
            var month = DateTime.Today.AddMonths( 1 );
            _app.Open( CalendarPage );
            var screen = _app.Tap( "icon: chevron-right" );

            Assert.Contains( month.ToString( "MMMM yyyy" ), screen );
            // The first Wednesday of next month (n = 0), written the way the list heads each day,
            // such as "Wednesday, March 4".
            Assert.Contains( Weekday( month, DayOfWeek.Wednesday, 0 ).ToString( "dddd, MMMM d" ), screen );
            Assert.Contains( "6:30 PM at Youth Room", screen );

            Assert.Contains( "The event has been added to your calendar.", _app.Tap( "[ Add to calendar ]" ) );
            // Closes the confirmation so the shared app is not left showing it for the next test.
            _app.Tap( "[ OK ]" );
        }

        [Fact]
        public void CalendarViewMarksTheDaysWithEventsAndFiltersThem()
        {
            var month = DateTime.Today.AddMonths( 1 );
            // n = 1 gives the second Wednesday and second Tuesday; only their day numbers are
            // used, inside the regexes below.
            var wednesday = Weekday( month, DayOfWeek.Wednesday, 1 ).Day;
            var tuesday = Weekday( month, DayOfWeek.Tuesday, 1 ).Day;
            _app.Open( $"{CalendarViewPage}?CampusGuid={MainCampus}" );
            // Selects next month by its short name, such as "Mar", and then the Wednesday's day
            // number, so the screen lists that day's events.
            TapLine( month.ToString( "MMM" ) );
            var screen = TapLine( wednesday.ToString() );

            // The North campus Bible study on Tuesdays is left out.
            Assert.Matches( $@"\] {wednesday}\n\s*dots: 1", screen );
            // Each pattern needs "] day" followed by a newline and then a "dots" line, so day 1
            // cannot match the cell for 11 or 21.
            Assert.DoesNotMatch( $@"\] {tuesday}\n\s*dots", screen );
            Assert.Contains( "Youth Night", screen );

            // The button with an empty label opens the filter view; Apply returns to the calendar
            // with the Kids switch flipped.
            _app.Tap( "[  ]" );
            _app.TapNear( "Kids", "switch" );
            screen = _app.Tap( "[ Apply ]" );

            Assert.DoesNotMatch( $@"\] {wednesday}\n\s*dots", screen );
            Assert.Contains( "No Events Scheduled", screen );
        }

        [Fact]
        public void ExperiencesListsTheRunningOnes()
        {
            var screen = _app.Open( ExperiencesPage );

            Assert.Contains( "Prayer Room Live", screen );
            Assert.Contains( "Pray along with the prayer team.", screen );
        }

        [Fact]
        public async Task LiveExperienceJoinsWithATokenAndLeavesOnBack()
        {
            // The viewer count before joining is the baseline for both checks that follow.
            var before = Viewers( _app.Open( ExperiencesPage ) );
            var screen = _app.TapNear( "Pray along with the prayer team.", "[ Join ]" );

            // The web view's address must carry a token of exactly 32 upper-case hex digits.
            Assert.Matches( @"web: https://experience\.example/live\?token=[0-9A-F]{32}", screen );
            Assert.Equal( before + 1, Viewers( await ContentAsync() ) );

            // Leaving the joined page is what must take the count back to the baseline.
            _app.Run( "back" );

            Assert.Equal( before, Viewers( await ContentAsync() ) );
        }

        /// <summary>
        /// Gets the n-th (from 0) given weekday of a date's month.
        /// </summary>
        private static DateTime Weekday( DateTime month, DayOfWeek day, int n )
        {
            var first = new DateTime( month.Year, month.Month, 1 );

            // Days from the 1st to the first matching weekday, plus whole weeks: if the month
            // starts on a Friday (5) and a Wednesday (3) is wanted, (3 - 5 + 7) % 7 = 5, so n = 0
            // gives the 6th and n = 1 the 13th.
            return first.AddDays( ( ( int ) day - ( int ) first.DayOfWeek + 7 ) % 7 + 7 * n );
        }

        /// <summary>
        /// The number of people taking part in the prayer room.
        /// </summary>
        private static int Viewers( string screen )
        {
            // With no match, Groups[1].Value is empty and int.Parse throws, so a screen without
            // the count line fails the test.
            return int.Parse( Regex.Match( screen, @"prayer team\. \((\d+) taking part\)" ).Groups[1].Value );
        }

        /// <summary>
        /// Gets the experiences list as the server answers it now (the app's list page would make the joined page leave).
        /// </summary>
        private async Task<string> ContentAsync()
        {
            using var client = new HttpClient();
            // Calls the experiences block's GetContent action directly with an empty JSON object
            // as the body.
            using var request = new HttpRequestMessage( HttpMethod.Post, $"{_app.ServerUrl}/api/v2/BlockActions/{ExperiencesPage}/{ExperiencesBlock}/GetContent" )
            {
                Content = new StringContent( "{}", System.Text.Encoding.UTF8, "application/json" )
            };
            // The app id and API key headers go with the request; the response body is returned as
            // raw text for Viewers to search.
            request.Headers.Add( "X-Rock-App-Id", "12" );
            request.Headers.Add( "X-IxroVo-Api-Key", "stub-api-key" );

            return await ( await client.SendAsync( request ) ).Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Taps the numbered item whose whole text is the text (a day or a month of the calendar).
        /// </summary>
        private string TapLine( string text )
        {
            // Reads the current screen, finds the item whose text after "[n] " runs exactly to the
            // end of the line, and taps it by number; a label tap could instead hit a longer line
            // such as "12" when "1" is meant.
            return _app.Host.Command( $"tap {Regex.Match( _app.Host.Show(), $@"\[(\d+)\] {text}\n" ).Groups[1].Value}" );
        }
    }
}
