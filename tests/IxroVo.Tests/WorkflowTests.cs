/*
 * Walks a two-form workflow entry anonymously: the first form refuses to continue until its
 * required field is filled, and the second form's submit shows a thank-you that includes the name
 * typed on the first.
 */
namespace IxroVo.Tests
{
    /// <summary>
    /// The workflow entry block.
    /// </summary>
    [Collection( "App" )]
    public class WorkflowTests
    {
        private const string PrayerRequestPage = "2079ce19-fa7b-48c6-8f1c-cd6ba907bdfc";

        private readonly AppFixture _app;

        public WorkflowTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void WorkflowEntryChecksRequiredFieldsAndWalksTheForms()
        {
            _app.Open( PrayerRequestPage );
            _app.Type( "Your Name", "Ruth" );

            // Next stays on the first form while Request is empty.
            Assert.Contains( "Request is required.", _app.Tap( "[ Next ]" ) );

            _app.Type( "  Request", "Please pray for my mother." );

            // Only once the first form passes does the second form's question appear.
            Assert.Contains( "How should we handle your request?", _app.Tap( "[ Next ]" ) );

            _app.Select( "Category", "Family" );

            Assert.Contains( "Thank you, Ruth. Your prayer request has been received.", _app.Tap( "[ Submit ]" ) );
        }
    }
}
