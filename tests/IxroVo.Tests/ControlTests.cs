/*
 * Checks the controls on three screens, partly through the screen text and partly by reaching into
 * the live views through the device dispatcher. Pixel tests lay out and paint an image, QR code or
 * shadow into a square bitmap and read single pixels; other tests read stored server records
 * through CommandTests.ServerData to confirm interactions, followings, watches and uploads. Enter
 * finds a form field by its label in the listed screen and types into it, and Paint measures,
 * arranges and captures a canvas view.
 */
using System.Text.RegularExpressions;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using IxroVo.Stubs.Device;

namespace IxroVo.Tests
{
    /// <summary>
    /// The content controls server XAML names: text and rich content, images on a SkiaSharp
    /// surface, QR code, avatar, following icon, cards, layouts and items, a context menu, an interaction, form fields with their
    /// validation, the file and photo pickers of the File and Image fields, and the media player with its watch
    /// interaction.
    /// </summary>
    [Collection( "App" )]
    public class ControlTests
    {
        private const string ControlsPage = "e87f59ed-d81a-47ac-8988-b1eeeca3424f";

        private const string FormPage = "9a794fac-e2bf-4da1-94f4-4d3a7166e51c";

        private const string MediaPage = "33b1c740-5508-491a-92b5-6e4adab7fe56";

        /// <summary>
        /// This page holds the File and Image fields used by the upload test.
        /// </summary>
        private const string AttributeValuesPage = "9d588993-414c-4795-b37f-1bcb1ff12ff0";

        private readonly AppFixture _app;

        public ControlTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void ContentControlsShowTheirData()
        {
            var screen = _app.Open( ControlsPage );

            Assert.Contains( "Welcome to Grace Hill. About us", screen );
            Assert.Contains( "link: About us", screen );
            Assert.Contains( "Picnic on Saturday", screen );
            Assert.Contains( "Heads up", screen );
            Assert.Contains( "icon: home", screen );
            Assert.Contains( "qr code: https://church.example/checkin", screen );
            Assert.Contains( "GetAvatar.ashx?PersonGuid=98302862-7574-4e51-bea0-2f2a2c0e2f2d", screen );
            Assert.Contains( "Youth Retreat", screen );
            Assert.Contains( "Right column", screen );
            Assert.Contains( "Item Beta", screen );
            Assert.Contains( "Choir Night", screen );

            // The Options button opens a menu; after cancelling it the page is opened again before
            // the stored interactions are checked.
            Assert.Contains( "[ Say Hello ]", _app.Tap( "[ Options ]" ) );
            _app.Tap( "[ Cancel ]" );
            _app.Open( ControlsPage );
            // ServerData returns a JSON node, and its raw JSON string is searched for the logged
            // summary.
            Assert.Contains( "\"Summary\":\"Viewed the controls\"", CommandTests.ServerData( _app, "Interactions" ).ToJsonString() );
        }

        [Fact]
        public void ImageTransformationsAndQrCodePaintOnTheSurface()
        {
            _app.Open( ControlsPage );

            var (center, corner, dark, light) = DeviceDispatcher.Current.Invoke( () =>
            {
                var views = AppState.Current.GetCurrentPage().GetVisualTreeDescendants();
                // The image is found by its width request of 40 and painted in a 40-unit square;
                // the QR code is painted at 100.
                using var photo = Paint( ( SKCanvasView ) views.OfType<Cms.Image>().First( i => i.WidthRequest == 40 ).Content, 40 );
                using var code = Paint( views.OfType<Cms.QRCode>().First(), 100 );
                // Only the middle row of the QR code is sampled, which is enough to find both
                // black and transparent pixels.
                var pixels = Enumerable.Range( 0, code.Width ).Select( x => code.GetPixel( x, code.Height / 2 ) ).ToList();

                return (photo.GetPixel( photo.Width / 2, photo.Height / 2 ), photo.GetPixel( 1, 1 ), pixels.Count( p => p == SKColors.Black ), pixels.Count( p => p.Alpha == 0 ));
            } );

            // A gray source tinted blue keeps red equal to green while blue rises more than 100
            // above red; the corner pixel must be fully transparent.
            Assert.True( center.Blue > center.Red + 100 && center.Red == center.Green, $"the gray image tinted blue: {center}" );
            Assert.Equal( 0, corner.Alpha );
            // More than ten pixels of each kind shows the code was drawn, neither blank nor
            // filled.
            Assert.True( dark > 10 && light > 10, $"{dark} dark and {light} light pixels across the QR code" );
        }

        [Fact]
        public void FollowingIconFollowsAndUnfollows()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( ControlsPage );
            const string following = "98302862-7574-4e51-bea0-2f2a2c0e2f2d/16/9/Watch";

            Assert.Contains( "Following", _app.Tap( "Follow" ) );
            // The record under this key must exist after following and be gone after unfollowing.
            Assert.NotNull( CommandTests.ServerData( _app, "Followings" )[following] );

            // Matching the bracket before and the line end after the word shows the label is now
            // exactly Follow, since Follow is also the start of Following.
            Assert.Matches( @"\] Follow\n", _app.Tap( "Following" ) );
            Assert.Null( CommandTests.ServerData( _app, "Followings" )[following] );
        }

        [Fact]
        public void FormFieldsValidateAndPostTheirValues()
        {
            _app.Open( FormPage );

            // Saving the empty form shows the required-field message, and an invalid email is
            // rejected as soon as it is entered.
            Assert.Contains( "Name is required.", _app.Tap( "[ Save ]" ) );
            Assert.Contains( "Email is not valid.", Enter( "Email", "not-an-email" ) );

            Enter( "Name", "Ruth" );
            Enter( "Email", "ruth@church.example" );
            Enter( "Age", "42" );
            Enter( "Campus", "North Campus" );
            // The radio option labelled L and the checkbox are tapped directly, as they have no
            // entry, editor or picker for Enter to find.
            _app.Tap( "( ) L" );
            _app.Tap( "checkbox:" );
            Enter( "Notes", "Bring snacks" );

            // The summary shows the campus by a lower-case value rather than the name that was
            // picked.
            Assert.Contains( "Saved Ruth (ruth@church.example, 42) at north, size Large, newsletter true: Bring snacks", _app.Tap( "[ Save ]" ) );
        }

        [Fact]
        public void MediaPlayerPlaysAndStoresWhatWasWatched()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( MediaPage );

            Assert.Contains( "2030-06-01.mp4 (Playing)", _app.Tap( "[ Play Sermon ]" ) );
            Assert.Contains( "2030-06-01.mp4 (Paused)", _app.Tap( "[ Pause Sermon ]" ) );
            // Going back leaves the player before the stored watch record is read.
            _app.Run( "back" );

            // The last record for this media element is taken, so earlier records for it do not
            // interfere; its watch map must begin with a digit from 1 to 9.
            var watched = CommandTests.ServerData( _app, "WatchInteractions" ).AsObject().Select( w => w.Value )
                .Last( w => ( string ) w["MediaElementGuid"] == "b0a1c2d3-e4f5-4a6b-8c7d-9e0f1a2b3c4d" );
            Assert.Equal( "98302862-7574-4e51-bea0-2f2a2c0e2f2d", ( string ) watched["PersonGuid"] );
            Assert.Matches( "^[1-9]", ( string ) watched["WatchMap"] );
        }

        [Fact]
        public void FileAndImageFieldsUploadThePickedFiles()
        {
            _app.SignIn( "anna", "anna-pass" );
            _app.Open( AttributeValuesPage );
            var file = Path.Combine( Path.GetTempPath(), "waiver.txt" );
            File.WriteAllText( file, "I agree." );
            // The path is placed in IXROVO_PICK_FILE before Upload File is tapped; finally clears
            // it and deletes the file even if a tap throws, so neither is left for later tests.
            Environment.SetEnvironmentVariable( "IXROVO_PICK_FILE", file );
            try
            {
                _app.TapNear( "Waiver", "] >", true );
                _app.Tap( "[ Upload File ]" );
            }
            finally
            {
                Environment.SetEnvironmentVariable( "IXROVO_PICK_FILE", null );
                File.Delete( file );
            }

            _app.Tap( "[ Save ]" );
            // TapNear taps the control beside the Badge Photo label, and PickPhoto supplies a
            // green photo while Upload Photo is tapped.
            _app.TapNear( "Badge Photo", "] >", true );
            ProfileTests.PickPhoto( _app, SKColors.Green, () => _app.Tap( "[ Upload Photo ]" ) );
            _app.Tap( "[ Save ]" );
            // Reopening the field shows the uploaded image's address, kept for the download below;
            // Cancel then closes the field.
            var image = Regex.Match( _app.TapNear( "Badge Photo", "] >", true ), @"image: (\S+GetImage\.ashx\S+)" ).Groups[1].Value;
            _app.Tap( "[ Cancel ]" );

            Assert.Matches( @"Waiver\s+\[\d+\] waiver\.txt", _app.Open( AttributeValuesPage ) );
            var waiver = CommandTests.ServerData( _app, "BinaryFiles" ).AsObject().Select( f => f.Value ).Last( f => ( string ) f["FileName"] == "waiver.txt" );
            // The stored data is Base64; decoded as UTF-8 it must equal the written text, with a
            // text/plain content type.
            Assert.Equal( ("I agree.", "text/plain"), (System.Text.Encoding.UTF8.GetString( Convert.FromBase64String( ( string ) waiver["Data"] ) ), ( string ) waiver["ContentType"]) );
            using var client = new HttpClient();
            // The image is downloaded and decoded, and a pixel near its corner must be the picked
            // green.
            using var photo = SKBitmap.Decode( client.GetByteArrayAsync( image ).Result );
            Assert.Equal( SKColors.Green, photo.GetPixel( 1, 1 ) );
        }

        [Fact]
        public void DropShadowOfFullOpacityIsOpaque()
        {
            _app.Open( ControlsPage );

            var shadow = DeviceDispatcher.Current.Invoke( () =>
            {
                var views = AppState.Current.GetCurrentPage().GetVisualTreeDescendants();
                // The image with a width request of 30 is painted, and the pixel two in from the
                // lower right corner must be fully opaque.
                using var image = Paint( ( SKCanvasView ) views.OfType<Cms.Image>().First( i => i.WidthRequest == 30 ).Content, 30 );

                return image.GetPixel( image.Width - 2, image.Height - 2 );
            } );

            Assert.Equal( 255, shadow.Alpha );
        }

        [Fact]
        public void ResponsiveLayoutGrowsWithItsContent()
        {
            _app.Open( ControlsPage );

            var (before, after) = DeviceDispatcher.Current.Invoke( () =>
            {
                // The phone's layout view measures the layout through CrossPlatformMeasure.
                var layout = AppState.Current.GetCurrentPage().GetVisualTreeDescendants().OfType<Cms.ResponsiveLayout>().First();
                // Measured at width 300 with unbounded height, the layout's height is taken before
                // and after raising the first image's height request by 50; it must grow by
                // exactly 50.
                var height = ( ( ICrossPlatformLayout ) layout ).CrossPlatformMeasure( 300, double.PositiveInfinity ).Height;
                layout.Children.OfType<Cms.Image>().First().HeightRequest += 50;

                return (height, ( ( ICrossPlatformLayout ) layout ).CrossPlatformMeasure( 300, double.PositiveInfinity ).Height);
            } );

            Assert.Equal( before + 50, after );
        }

        /// <summary>
        /// Types (or picks) the value in the field (entry, editor or picker) of the form field labelled so.
        /// </summary>
        private string Enter( string label, string value )
        {
            // SkipWhile starts at the line ending with the label, and First takes the first entry,
            // editor or picker line from there on; its bracketed number addresses the field in the
            // type command. First throws when the label or a field after it is missing.
            var lines = _app.Host.Show().Split( '\n' );
            var field = lines.SkipWhile( l => !l.EndsWith( "] " + label ) ).First( l => l.Contains( "] entry" ) || l.Contains( "] editor" ) || l.Contains( "] picker" ) );

            return _app.Host.Command( $"type {Regex.Match( field, @"\[(\d+)\]" ).Groups[1].Value} {value}" );
        }

        /// <summary>
        /// Measures and lays the view out in a square of the size, as the phone's renderer does, paints it and
        /// returns what it painted.
        /// </summary>
        private static SKBitmap Paint( SKCanvasView view, double size )
        {
            // Measuring and arranging first give the canvas its size in the square, then the
            // surface is redrawn and captured; the caller owns the returned bitmap and disposes
            // it.
            view.Measure( size, size );
            view.Arrange( new Rect( 0, 0, size, size ) );
            view.InvalidateSurface();

            return SKBitmap.FromImage( view.Snapshot() );
        }
    }
}
