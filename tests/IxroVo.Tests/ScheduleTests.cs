/*
 * Drives the serving-schedule pages for different signed-in people: toolbox responses, sign-up for
 * open times, preferences and unavailability. Dates are formatted with the invariant culture, so
 * the English month and day names the assertions look for appear whatever the test machine's
 * culture is. Sunday computes the service dates the sign-up page offers. CloseToast dismisses the
 * toast that many actions leave open before the next step reads the screen.
 */
using System.Globalization;

namespace IxroVo.Tests
{
    /// <summary>
    /// The serving-schedule blocks: toolbox, sign-up, preferences and unavailability.
    /// </summary>
    [Collection( "App" )]
    public class ScheduleTests
    {
        private const string ToolboxPage = "200f984d-cbd4-49d8-85e5-c3000813d25e";

        private const string SignUpPage = "b2c7b1d0-3722-4288-947b-d94db001a8d9";

        private const string PreferencePage = "e5616e6c-0d7f-4223-8b94-502f66e6a75d";

        private const string UnavailabilityPage = "bc264208-d447-4aff-9ebd-7dd586881fd2";

        private readonly AppFixture _app;

        public ScheduleTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void ToolboxConfirmsDeclinesWithAReasonAndSetsPending()
        {
            _app.SignInAs( "anna" );
            _app.Open( ToolboxPage );

            // The two leading spaces match the indented Pending status line rather than other text
            // that contains the word.
            Assert.DoesNotContain( "  Pending", _app.Tap( "[ Accept ]" ) );

            _app.Tap( "[ Cancel ]" );
            // Finishing a decline without a reason leaves the reason picker on screen.
            Assert.Contains( "Decline Reason", _app.Tap( "[ Done ]" ) );

            _app.Select( "Decline Reason", "Sick" );
            Assert.Contains( "Declined: Sick", _app.Tap( "[ Done ]" ) );
            // Setting the response back to pending brings the Pending line back.
            Assert.Contains( "  Pending", _app.Tap( "[ Set back to pending ]" ) );
        }

        [Fact]
        public void SignUpSchedulesThePersonForAnOpenTime()
        {
            // Sign-up labels times with the long date, while the toolbox later lists them with the
            // short form plus the 11:00 AM time.
            var day = Sunday( 0 );
            _app.SignInAs( "anna" );
            _app.Open( SignUpPage );
            _app.Tap( "[ Tech Team ]" );

            Assert.Contains( "Successfully saved the schedule.", _app.Tap( day.ToString( "dddd, MMMM d, yyyy", CultureInfo.InvariantCulture ) ) );
            // The save toast has to be closed before another page can be opened cleanly.
            CloseToast();
            Assert.Contains( $"Tech Team: {day.ToString( "ddd, MMM d yyyy", CultureInfo.InvariantCulture )} 11:00 AM", _app.Open( ToolboxPage ) );
        }

        [Fact]
        public void SignUpNoLongerOffersATimeFilledToItsMaximum()
        {
            // Uses the second upcoming Sunday, a different slot from the one the other sign-up
            // test takes.
            var day = Sunday( 1 ).ToString( "dddd, MMMM d, yyyy", CultureInfo.InvariantCulture );
            _app.SignInAs( "paul" );
            _app.Open( SignUpPage );
            _app.Tap( "[ Tech Team ]" );
            _app.Tap( day );
            CloseToast();

            _app.SignInAs( "anna" );
            _app.Open( SignUpPage );

            // Once the first person fills that time, the second person's sign-up page no longer
            // lists it.
            Assert.DoesNotContain( day, _app.Tap( "[ Tech Team ]" ) );
        }

        [Fact]
        public void PreferencesSaveTheReminderAndAnAssignment()
        {
            _app.SignInAs( "anna" );
            _app.Open( PreferencePage );
            _app.Tap( "[ Greeters ]" );
            // Changing the reminder picker saves it at once and shows a toast, which is closed
            // before adding the assignment.
            _app.Select( "Send Reminders", "4 days before" );
            CloseToast();
            _app.Tap( "[  ]" );
            _app.Select( "Schedule", "Sunday 11:00 AM" );
            _app.Select( "Location", "Main Entrance" );
            _app.Tap( "[ Save ]" );
            var screen = CloseToast();

            // The reminder picker has an empty label, so it shows as picker "".
            Assert.Contains( "picker \"\": 4 days before", screen );
            Assert.Contains( "Sunday 11:00 AM", screen );
        }

        [Fact]
        public void UnavailabilityIsAddedForAFamilyMemberAndDeleted()
        {
            // A start sixty days ahead keeps the range in the future.
            var start = DateTime.Today.AddDays( 60 );
            _app.SignInAs( "anna" );
            _app.Open( UnavailabilityPage );
            _app.Tap( "[ Add unavailability ]" );
            _app.Type( "Start Date", start.ToString( "yyyy-MM-dd" ) );
            // An end date one day before the start triggers the ordering check.
            _app.Type( "End Date", start.AddDays( -1 ).ToString( "yyyy-MM-dd" ) );
            _app.Tap( "Erik Berg" );

            Assert.Contains( "Please make sure the start date precedes the end date.", _app.Tap( "[ Done ]" ) );

            CloseToast();
            _app.Type( "End Date", start.AddDays( 2 ).ToString( "yyyy-MM-dd" ) );
            _app.Tap( "[ Done ]" );
            // The list shows person, date range and scope in this form, so the same text both
            // finds the item and taps it.
            var item = $"Erik Berg: {start.ToString( "MMM d, yyyy", CultureInfo.InvariantCulture )} to {start.AddDays( 2 ).ToString( "MMM d, yyyy", CultureInfo.InvariantCulture )} (All Groups)";

            Assert.Contains( item, CloseToast() );

            // Tapping the item removes it, as the next assertion shows.
            _app.Tap( item );
            Assert.DoesNotContain( item, CloseToast() );
        }

        /// <summary>
        /// Closes the toast on top, if one is still shown, and returns the screen then.
        /// </summary>
        private string CloseToast()
        {
            // "=== popup ===" marks an open toast; without one, the screen is read a second time
            // and returned unchanged.
            return _app.Host.Show().Contains( "=== popup ===" ) ? _app.Tap( "window-close" ) : _app.Host.Show();
        }

        /// <summary>
        /// The Sunday of an upcoming 11:00 AM service: 0 the next, 1 the one after.
        /// </summary>
        private static DateTime Sunday( int index )
        {
            // Days until the coming Sunday: Sunday gives 0, Monday (1) gives 6 and Saturday (6)
            // gives 1, because of the modulo 7.
            var day = DateTime.Today.AddDays( ( 7 - ( int ) DateTime.Today.DayOfWeek ) % 7 );

            // If that Sunday is today and 11:00 has passed, the next week's service is used; for
            // example, Sunday at 12:00 with index 1 gives the Sunday two weeks ahead.
            return ( day.AddHours( 11 ) <= DateTime.Now ? day.AddDays( 7 ) : day ).AddDays( 7 * index );
        }
    }
}
