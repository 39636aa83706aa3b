/*
 * Exercises the reminder pages as different signed-in people. The dashboard has to count and list
 * a person's reminders, and the list has to complete and delete them. New reminders are made on
 * the edit page from entity query parameters, and in a sheet opened from a note. Each change is
 * verified by opening the list page again, which shows what the server stored.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// The reminder blocks: ReminderDashboard, ReminderList and ReminderEdit (on its page and as a sheet from MyNotes).
    /// </summary>
    [Collection( "App" )]
    public class ReminderTests
    {
        private const string DashboardPage = "e9a9f8a1-53e4-40f7-ba70-e0f19d18442c";

        private const string ListPage = "bd107db5-9fce-4ed8-92e6-db4626acc28d";

        private const string EditPage = "23be0753-0c90-4207-8ec8-5a35ed390442";

        private const string MyNotesPage = "037287a8-4908-414d-b3a3-1affb66dfad5";

        /// <summary>
        /// Together with the alias GUID these form the page's entity parameters, so the edit page
        /// creates a reminder for that person alias.
        /// </summary>
        private const string PersonAliasEntityType = "90f5e87b-f0d5-4617-8ae9-eb57e673f36f";

        private const string ErikAlias = "a4bff87e-4a3a-4d47-9f36-0f3d1f3b2a11";

        private readonly AppFixture _app;

        public ReminderTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void DashboardCountsThePersonsRemindersAndListsThem()
        {
            _app.SignInAs( "paul" );
            var screen = _app.Open( DashboardPage );

            // The dashboard shows icon, count and label as one line; this person has one future
            // reminder, none due, and one of type Prayer.
            Assert.Contains( "icon: bell / 0 / Due", screen );
            Assert.Contains( "1 / Future", screen );
            Assert.Contains( "icon: list / 1 / All", screen );
            Assert.Contains( "Prayer / 1", screen );

            // Tapping the Future count opens the list holding that reminder's note.
            Assert.Contains( "Pray for Anna's trip.", _app.Tap( "1 / Future" ) );
        }

        [Fact]
        public void ListCompletesAndDeletesReminders()
        {
            _app.SignInAs( "anna" );
            _app.Open( ListPage );
            _app.TapNear( "Ask how the interview went.", "icon: circle", true );
            _app.TapNear( "Thank Paul for leading worship.", "trash-alt" );

            var screen = _app.Open( ListPage );

            // A completed reminder is shown with the check-circle icon just before the person's
            // name.
            Assert.Matches( @"icon: check-circle\s+\[\d+\] Erik Berg", screen );
            Assert.DoesNotContain( "Thank Paul for leading worship.", screen );
        }

        [Fact]
        public void EditRequiresADateAndSavesTheReminder()
        {
            _app.SignInAs( "anna" );
            _app.Open( $"{EditPage}?EntityTypeGuid={PersonAliasEntityType}&EntityGuid={ErikAlias}" );

            // Saving without a date is refused before anything is stored.
            Assert.Contains( "Reminder Date is required.", _app.Tap( "[ Save ]" ) );

            // A date a week ahead makes the new reminder a future one.
            _app.TypeInto( "date:", DateTime.Today.AddDays( 7 ).ToString( "yyyy-MM-dd" ) );
            _app.Type( "Note", "Bring Erik a coffee." );
            _app.Select( "Reminder Type", "Prayer" );
            _app.Tap( "[ Save ]" );

            // The list shows the reminder type above its note.
            Assert.Matches( @"Prayer\s+Bring Erik a coffee\.", _app.Open( ListPage ) );
        }

        [Fact]
        public void EditInASheetFromANoteRemindsOfAPickedPerson()
        {
            _app.SignInAs( "anna" );
            _app.Open( MyNotesPage );
            // The bell next to a note opens the reminder edit sheet for it.
            _app.TapNear( "Call the youth leaders", "fa fa-bell" );
            _app.Tap( "[ Choose Person ]" );
            _app.TypeInto( "Search individuals", "Erik" );
            _app.Tap( "icon: circle" );
            _app.TypeInto( "date:", DateTime.Today.AddDays( 3 ).ToString( "yyyy-MM-dd" ) );

            // The sheet copies the note's text into the reminder note, which the list later shows.
            Assert.Contains( "Reminder Note: Call the youth leaders about the retreat.", _app.Tap( "[ Save ]" ) );
            Assert.Contains( "Call the youth leaders about the retreat.", _app.Open( ListPage ) );
        }
    }
}
