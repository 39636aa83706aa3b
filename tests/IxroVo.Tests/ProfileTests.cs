/*
 * Drives the person pages of the app through the shared AppFixture, which shows each screen as
 * text and takes numbered commands, and checks the results both in that text and in
 * AppState.Current. Each test opens a page by its GUID, sometimes with a PersonGuid query
 * parameter, then fills inputs and taps buttons. Each step returns the new screen for the next
 * assertion. Enter and TapRow find a control by scanning Host.Show() for a label and sending
 * Host.Command the bracketed index found near it. PickPhoto generates an image file and keeps its
 * path in an environment variable only while the upload sheet is opened and the library picked.
 */
using System.Text.RegularExpressions;
using SkiaSharp;

namespace IxroVo.Tests
{
    /// <summary>
    /// The person blocks: register, onboarding, profile details, person profile and attribute values.
    /// </summary>
    [Collection( "App" )]
    public class ProfileTests
    {
        /// <summary>
        /// Page identifiers handed to _app.Open; query parameters can follow after a question mark.
        /// </summary>
        private const string HomePage = "03a78c5a-91eb-4ac2-95c3-8f51c263ed7e";

        private const string RegisterPage = "1afd30fa-3623-4292-bd7d-8560fd11ea5e";

        private const string OnboardPage = "745117fc-2a18-46fc-80c3-dd86eed7a945";

        private const string ProfileDetailsPage = "4d6c886d-0116-4fd7-b9b1-7dfef07e7e56";

        private const string PersonProfilePage = "6cc1e91b-04f9-42f7-95c3-223e8555a47f";

        private const string AttributeValuesPage = "9d588993-414c-4795-b37f-1bcb1ff12ff0";

        /// <summary>
        /// Person GUIDs passed as the PersonGuid page parameter, so a page acts on that person
        /// rather than the signed-in one.
        /// </summary>
        private const string Anna = "98302862-7574-4e51-bea0-2f2a2c0e2f2d";

        private const string Ruth = "f0eea424-b5c0-4c45-83e3-ab50a9bee3fc";

        /// <summary>
        /// Injected by xUnit for the "App" collection, so every test class in the collection drives
        /// the same app instance.
        /// </summary>
        private readonly AppFixture _app;

        public ProfileTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void RegisterRefusesBadInputThenCreatesTheAccountAndSignsIn()
        {
            // The confirmation differs from the password and the username already exists, so each
            // Register tap exposes one check at a time, in the order the app runs them.
            _app.Open( RegisterPage );
            Enter( "Username", "type", "paul" );
            Enter( "Password", "type", "nils-pass" );
            Enter( "Confirm", "type", "other-pass" );
            Enter( "First Name", "type", "Nils" );
            Enter( "Last Name", "type", "Holm" );
            Enter( "Gender", "select", "Male" );
            Enter( "Email", "type", "nils@example.org" );

            Assert.Contains( "Passwords do not match.", _app.Tap( "[ Register ]" ) );

            // With the passwords matching, the next refusal can only come from the username check.
            Enter( "Confirm", "type", "nils-pass" );

            Assert.Contains( "The username 'paul' is already taken.", _app.Tap( "[ Register ]" ) );

            Enter( "Username", "type", "nils" );
            // The successful registration signs the new person in, so CurrentPerson is set without
            // a separate sign-in.
            _app.Tap( "[ Register ]" );

            Assert.Equal( "Nils", AppState.Current.CurrentPerson?.FirstName );

            // Signing in again with the new credentials proves the account was stored, and the
            // email proves the profile fields were stored with it.
            _app.SignIn( "nils", "nils-pass" );

            Assert.Equal( "nils@example.org", AppState.Current.CurrentPerson?.Email );
        }

        [Fact]
        public void OnboardingCreatesThePersonFromTheWizard()
        {
            _app.Open( HomePage );
            // Signing out first means any CurrentPerson at the end can only have come from the
            // wizard.
            _app.Tap( "[ Sign Out ]" );
            _app.Open( OnboardPage );
            _app.Type( "Mobile Number", "5550777" );
            _app.Tap( "[ Send Code ]" );
            // The code is the last space-separated word of the newest server line for this number;
            // the number typed without a dash appears dashed there, and null lines are skipped by
            // the null-conditional check.
            var code = _app.ServerOutput.Last( l => l?.StartsWith( "Onboarding code for 555-0777" ) == true ).Split( ' ' ).Last();
            _app.Type( "Verification Code", code );
            _app.Type( "First Name", "Olga" );

            // Next stays on the name screen while the last name is empty.
            Assert.Contains( "Last Name", _app.Tap( "[ Confirm ]" ) );

            _app.Type( "Last Name", "Sand" );
            _app.Tap( "Female" );
            _app.Type( "Birthday", "1993-02-01" );
            _app.Tap( "[ Next ]" );
            _app.Type( "Email Address", "olga@example.org" );
            _app.Tap( "[ Next ]" );
            Enter( "Get Started", "select", "North Campus" );
            _app.Tap( "[ Next ]" );
            // Skipping the final step ends the wizard, which creates and signs in the person.
            _app.Tap( "[ Skip ]" );

            var person = AppState.Current.CurrentPerson;
            Assert.Equal( ("Olga", "olga@example.org", Rock.Common.Mobile.Enums.Gender.Female), (person?.FirstName, person?.Email, person?.Gender) );
            Assert.Equal( new DateTime( 1993, 2, 1 ), person.BirthDate );
            Assert.Equal( Guid.Parse( "0329806b-b8b8-496a-ba9c-37da00b82f6f" ), person.CampusGuid );
        }

        [Fact]
        public void ProfileDetailsSavesTheSignedInPersonOrThePageParametersPerson()
        {
            // Saving without a PersonGuid edits the signed-in person.
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( ProfileDetailsPage );
            Enter( "Street", "type", "4 Pine Lane" );
            Enter( "City", "type", "Salem" );
            _app.Tap( "[ Save ]" );

            // The signed-in person's new address is in AppState at once, and reopening the page
            // shows it read back.
            Assert.Equal( "Salem", AppState.Current.CurrentPerson?.HomeAddress?.City );
            Assert.Contains( "4 Pine Lane", _app.Open( ProfileDetailsPage ) );

            // With PersonGuid the same page edits another person and reports success in a toast,
            // which must be closed before going on.
            _app.Open( $"{ProfileDetailsPage}?PersonGuid={Ruth}" );
            Enter( "Street", "type", "9 Bay Road" );

            Assert.Contains( "Successfully updated the profile.", _app.Tap( "[ Save ]" ) );

            _app.Tap( "window-close" );

            Assert.Contains( "9 Bay Road", _app.Open( $"{ProfileDetailsPage}?PersonGuid={Ruth}" ) );
            // Editing someone else leaves the signed-in person unchanged.
            Assert.Equal( "Paul", AppState.Current.CurrentPerson?.FirstName );
        }

        [Fact]
        public void PersonProfileFollowsAndChangesTheEmailPreference()
        {
            _app.SignIn( "paul", "paul-pass" );
            // The follow state depends on earlier runs against the shared app, so the test reads
            // it first and expects the tap to flip it.
            var following = _app.Open( $"{PersonProfilePage}?PersonGuid={Anna}" ).Contains( "Following" );

            Assert.Equal( !following, _app.Tap( "/ Follow" ).Contains( "Following" ) );

            // Tapping the Email row opens its editor, where the preference picker lives.
            TapRow( "Email" );
            _app.Select( "Email Preference", "NoMassEmails" );
            _app.Tap( "[ Save ]" );
            // Reopening reloads the profile, so the editor opened next shows the stored value
            // rather than the one just picked.
            _app.Open( $"{PersonProfilePage}?PersonGuid={Anna}" );

            var screen = TapRow( "Email" );
            // Cancel closes the editor without saving; the screen captured before it is what gets
            // checked.
            _app.Tap( "[ Cancel ]" );

            Assert.Contains( "picker \"\": NoMassEmails", screen );
        }

        [Fact]
        public void PersonProfileEditSavesTheDemographics()
        {
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( PersonProfilePage );
            _app.Tap( "[ Edit ]" );
            Enter( "Anniversary Date", "type", "2010-06-01" );
            var screen = _app.Tap( "[ Save ]" );

            // Whole years since the anniversary: in year Y, a day before June 1 gives Y − 2011 and
            // June 1 or later gives Y − 2010.
            var years = DateTime.Today.Year - 2010 - ( DateTime.Today < new DateTime( DateTime.Today.Year, 6, 1 ) ? 1 : 0 );
            Assert.Contains( $"Married {years} years", screen );
            Assert.Contains( "Paul Otieno", screen );
        }

        [Fact]
        public void PersonProfileEditWithoutAFirstNameShowsTheErrorAndKeepsTheSheet()
        {
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( PersonProfilePage );
            _app.Tap( "[ Edit ]" );
            // An empty first name must be refused while the last name remains.
            Enter( "First Name", "type", string.Empty );

            // The error toast shows over the edit sheet, which stays open with the edits.
            Assert.Contains( "A first and last name are required.", _app.Tap( "[ Save ]" ) );

            // Closing the toast uncovers the edit sheet, still open and still holding the last
            // name.
            var screen = _app.Tap( "window-close" );
            Assert.Contains( "[ Save ]", screen );
            Assert.Contains( "Otieno", screen );
            // Cancel drops the edit and the profile shows the stored name again.
            Assert.Contains( "Paul Otieno", _app.Tap( "[ Cancel ]" ) );
        }

        [Fact]
        public void AttributeValuesChangesAValue()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( AttributeValuesPage );
            // Tapping the row opens the editor whose picker carries the same label.
            TapRow( "T-Shirt Size" );
            _app.Select( "T-Shirt Size", "Extra Large" );
            _app.Tap( "[ Save ]" );

            // Reopening the page shows the value read back after saving.
            Assert.Contains( "Extra Large", _app.Open( AttributeValuesPage ) );
        }

        [Fact]
        public void PersonProfileUploadsTheCroppedPhotoAndShowsIt()
        {
            _app.SignIn( "paul", "paul-pass" );
            _app.Open( PersonProfilePage );
            _app.Tap( "[ Edit ]" );
            // Inside the edit sheet, "/ Edit" is the control that opens the upload sheet PickPhoto
            // expects.
            PickPhoto( _app, SKColors.Red, () => _app.Tap( "/ Edit" ) );
            // Save is tapped twice: the first on the photo step, and the second saves the sheet,
            // whose screen names the image.
            _app.Tap( "[ Save ]" );

            // Captures the non-blank run after "image: " that contains "/photos/", which is the
            // stored photo's URL.
            var url = Regex.Match( _app.Tap( "[ Save ]" ), @"image: (\S+/photos/\S+)" ).Groups[1].Value;
            using var client = new HttpClient();
            // The photo is fetched synchronously through .Result and decoded with SkiaSharp to
            // check its pixels.
            using var photo = SKBitmap.Decode( client.GetByteArrayAsync( url ).Result );

            Assert.Equal( url, AppState.Current.CurrentPersonPhotoUrl );
            // The picked image is 64×48, so equal sides show that a square crop was applied before
            // upload.
            Assert.Equal( photo.Width, photo.Height );
            // The centre pixel's red channel is checked against a threshold rather than an exact
            // value, so small changes in encoding still pass.
            Assert.True( photo.GetPixel( photo.Width / 2, photo.Height / 2 ).Red > 200, "the stored photo is the picked red one" );
        }

        /// <summary>
        /// Writes a photo of one color (a real PNG) and has the phone's picker return it when <paramref name="open"/>
        /// opens the app's "Upload Photo" sheet and Photo Library is chosen.
        /// </summary>
        internal static void PickPhoto( AppFixture app, SKColor color, Action open )
        {
            // A new GUID in the name gives each call its own temporary file.
            var file = Path.Combine( Path.GetTempPath(), $"photo-{Guid.NewGuid():N}.png" );
            // The bitmap is non-square and filled with one colour, so a crop shows up in the sides
            // and the colour survives any crop.
            using ( var bitmap = new SKBitmap( 64, 48 ) )
            {
                bitmap.Erase( color );
                using var data = bitmap.Encode( SKEncodedImageFormat.Png, 100 );
                File.WriteAllBytes( file, data.ToArray() );
            }

            // The path has to be set before open runs, since the library is chosen right after the
            // sheet appears.
            Environment.SetEnvironmentVariable( "IXROVO_PICK_FILE", file );
            try
            {
                open();
                app.Tap( "[ Photo Library ]" );
            }
            finally
            {
                // Clearing the variable and deleting the file in finally keeps a later pick from
                // finding a stale path, even when a tap throws.
                Environment.SetEnvironmentVariable( "IXROVO_PICK_FILE", null );
                File.Delete( file );
            }
        }

        /// <summary>
        /// Taps the panel row whose name is the text (the numbered line above the name).
        /// </summary>
        private string TapRow( string name )
        {
            // Takes the lines before the first one whose trimmed text equals the name and keeps
            // the last numbered one, which is the nearest index above the name. If the name is
            // missing, it picks the screen's last numbered line. If no numbered line comes before
            // it, Last throws.
            var line = _app.Host.Show().Split( '\n' ).TakeWhile( l => l.Trim() != name ).Last( l => Regex.IsMatch( l, @"^\s*\[\d+\]" ) );

            // Sends "tap" with the captured index, for example "tap 12" for a line starting with
            // "[12]".
            return _app.Host.Command( $"tap {Regex.Match( line, @"\[(\d+)\]" ).Groups[1].Value}" );
        }

        /// <summary>
        /// Types or selects a value in the first input (entry, picker or date) after the line that holds the label.
        /// </summary>
        private string Enter( string label, string command, string value )
        {
            // SkipWhile stops at the first line containing the label as a substring, and that line
            // itself still counts. The result is the first entry, picker or date line from there
            // on, so a label that also occurs in earlier text moves the search to that earlier
            // place.
            var line = _app.Host.Show().Split( '\n' ).SkipWhile( l => !l.Contains( label ) ).First( l => Regex.IsMatch( l, @"^\s*\[\d+\] (entry|picker|date:)" ) );

            // Builds the command from the verb, the index and the value; "type" with index 7 and
            // value Salem gives "type 7 Salem".
            return _app.Host.Command( $"{command} {Regex.Match( line, @"\[(\d+)\]" ).Groups[1].Value} {value}" );
        }
    }
}
