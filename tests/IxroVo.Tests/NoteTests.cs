/*
 * Checks the note screens through the shared app fixture: each test signs in, opens a notes page,
 * often with a person parameter, edits or adds notes and checks the returned screen. One test also
 * reads the stored notes through CommandTests.ServerData to see how a mention is saved, and the
 * paging test relies on how many notes the signed-in user has.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// The note blocks: MyNotes, Notes (default and template views) and QuickNote.
    /// </summary>
    [Collection( "App" )]
    public class NoteTests
    {
        private const string MyNotesPage = "037287a8-4908-414d-b3a3-1affb66dfad5";

        private const string MyNotesListPage = "f9f0b3e2-6e3e-4ef9-9017-ba76137aa424";

        private const string PersonNotesPage = "5a313798-c18d-426f-81a5-f18aaca05d97";

        private const string TemplateNotesPage = "e1aadd23-1dbf-4944-b748-f4da4bf23a74";

        private const string QuickNotePage = "9cef1ad0-c732-4b8d-981b-5ee0815e1e09";

        /// <summary>
        /// The two person identifiers are appended as the PersonGuid parameter of the person and
        /// template note pages.
        /// </summary>
        private const string Erik = "06801afd-a0a7-468e-916b-5ab168fcd6be";

        private const string Ruth = "f0eea424-b5c0-4c45-83e3-ab50a9bee3fc";

        private readonly AppFixture _app;

        public NoteTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void MyNotesShowsOwnNotesAndSavesAnEdit()
        {
            _app.SignInAs( "anna" );
            var screen = _app.Open( MyNotesPage );

            Assert.Contains( "Pastoral Note: Erik Berg", screen );
            // The list shows the pastoral note's heading but not its text.
            Assert.DoesNotContain( "Erik mentioned family worries", screen );

            // TapNear taps the pencil icon beside that note to edit it.
            _app.TapNear( "Ideas for the harvest supper", "pencil-alt" );
            _app.TypeInto( "editor", "Ideas for the harvest supper: soup and bread." );

            Assert.Matches( @"Personal Note: personal\s+Ideas for the harvest supper: soup and bread\.", _app.Tap( "[ Done ]" ) );
        }

        [Fact]
        public void MyNotesLinksANoteToAPersonPickedInTheSheet()
        {
            _app.SignInAs( "anna" );
            _app.Open( MyNotesPage );
            // The person icon beside the note opens the sheet that links it to a person.
            _app.TapNear( "Book the hall", "fa fa-user" );

            // Done without a person asks for one and keeps the sheet.
            Assert.Contains( "Please select a person.", _app.Tap( "[ Done ]" ) );
            // Closing the message returns to the sheet, where a person is then searched for and
            // picked.
            _app.Tap( "window-close" );

            _app.Tap( "person: Select Individual" );
            _app.TypeInto( "Search individuals", "Ruth" );
            _app.Tap( "icon: circle" );
            _app.Select( "Note Type", "Pastoral Note" );

            Assert.Contains( "Pastoral Note: Ruth Okafor", _app.Tap( "[ Done ]" ) );
        }

        [Fact]
        public void NotesAddsAReplyToANote()
        {
            _app.SignInAs( "anna" );
            _app.Open( $"{PersonNotesPage}?PersonGuid={Erik}" );
            // Tapping the note opens it and the plus icon starts a reply, which after Done appears
            // with its author line beside the note's existing text.
            _app.Tap( "Erik asked for prayer" );
            _app.Tap( "icon: plus" );
            _app.TypeInto( "editor", "Glad the interview went well." );
            var screen = _app.Tap( "[ Done ]" );

            Assert.Contains( "Erik asked for prayer for his job interview on Friday.", screen );
            Assert.Contains( "Anna Berg / ", screen );
            Assert.Contains( "Glad the interview went well.", screen );
            Assert.Contains( "Prayed with Erik after the service.", screen );
        }

        [Fact]
        public void MentionTypedInANoteIsSavedWithIt()
        {
            _app.SignInAs( "anna" );
            _app.Open( $"{PersonNotesPage}?PersonGuid={Erik}" );
            _app.Tap( "icon: plus" );
            _app.Select( "Note Type", "Pastoral Note" );

            // Typing @ with part of a name lists matching people, and tapping one completes the
            // mention.
            Assert.Contains( "Paul Otieno / Main Campus", _app.TypeInto( "editor", "Thank you @pau" ) );

            _app.Tap( "Paul Otieno" );

            Assert.Contains( "Thank you @Paul Otieno", _app.Tap( "[ Done ]" ) );
            // The stored text keeps the mention as a span element with an identifier attribute,
            // while the screen shows only the name.
            Assert.Contains( CommandTests.ServerData( _app, "NotesAreaStore" )["Notes"].AsArray(), n => ( ( string ) n["Text"] ).StartsWith( "Thank you <span class=\"mention\" data-identifier=\"p11\">@Paul Otieno</span>" ) );

            var myNotes = _app.Open( MyNotesPage );

            Assert.Contains( "Thank you @Paul Otieno", myNotes );
            // My Notes shows the same mention as plain text, with no markup.
            Assert.DoesNotContain( "<span", myNotes );
        }

        [Fact]
        public void NotesTemplateShowsTheNotesAboutThePerson()
        {
            _app.SignInAs( "anna" );
            var screen = _app.Open( $"{TemplateNotesPage}?PersonGuid={Ruth}" );

            Assert.Contains( "Ruth is new here; invite her to the Young Adults group.", screen );
            Assert.Contains( "[ Add Note ]", screen );
        }

        [Fact]
        public void QuickNoteSavesANoteAboutThePerson()
        {
            _app.SignInAs( "anna" );
            var screen = _app.Open( $"{QuickNotePage}?PersonGuid={Ruth}" );

            // Without text there is nothing to send.
            Assert.DoesNotContain( "arrow-up", screen );

            // Typed text makes the send icon appear, and the sent note then shows on the template
            // notes page.
            _app.TypeInto( "Add a quick note", "Ruth asked about the choir." );
            _app.Tap( "icon: arrow-up" );

            Assert.Contains( "Ruth asked about the choir.", _app.Open( $"{TemplateNotesPage}?PersonGuid={Ruth}" ) );
        }

        [Fact]
        public void MyNotesListLoadsTheNextPageAndReloadsAfterAnEmptyFilter()
        {
            _app.SignInAs( "paul" );
            _app.Open( MyNotesListPage );

            // Paul has 21 notes: the oldest comes with the second page.
            Assert.Contains( "Worship rota, week 18.", _app.Run( "scroll" ) );

            // Paul has no connection notes, so that filter loads none.
            _app.Tap( "[  ]" );
            // Each switch toggles one note type in the filter; after an empty result the list must
            // still reload when the filter changes again.
            _app.TapNear( "Connection Note", "switch" );
            Assert.DoesNotContain( "Worship rota", _app.Tap( "[ Done ]" ) );

            _app.Tap( "[  ]" );
            _app.TapNear( "Connection Note", "switch" );
            _app.TapNear( "Pastoral Note", "switch" );
            Assert.Contains( "Ruth is new here; invite her to the Young Adults group.", _app.Tap( "[ Done ]" ) );
        }
    }
}
