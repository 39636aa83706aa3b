/*
 * Drives the app's communication screens through the shared fixture and checks both what they show
 * and what reaches the server. Each test signs in first, opens a page by its identifier and query
 * string, and acts on screen elements by their visible labels. It then asserts on the screen text
 * each step returns. Some tests also read stored server data, download an uploaded image over
 * HTTP, post to the SMS webhook as an outside sender, or walk the live visual tree on the UI
 * dispatcher. Because each test signs in at its start, none depends on the user a previous test
 * left signed in.
 */
using System.Text.RegularExpressions;
using IxroVo.Stubs.Device;

namespace IxroVo.Tests
{
    /// <summary>
    /// The communication blocks: new communication, list subscriptions, SMS conversations and notifications.
    /// </summary>
    [Collection( "App" )]
    public class CommunicationTests
    {
        /// <summary>
        /// Page addresses are an identifier, optionally followed by query parameters, and are
        /// handed to Open as they stand. The entry page carries an entity set parameter, and the
        /// tests read the recipient count from the page it opens.
        /// </summary>
        private const string EntryPage = "1aee62bf-3255-4461-a07e-0806ca40c8a8?EntitySetGuid=1ca96f5b-3d14-4d7a-a483-6671f7dae908";

        private const string ListsPage = "adeac6ca-9ed4-4bbc-a588-879f3ec3639a";

        private const string ConversationsPage = "670a9f40-5c78-4368-8161-77a466639355";

        /// <summary>
        /// Passes both a phone number and a person parameter, so a test starts inside that one
        /// conversation instead of going through the conversation list.
        /// </summary>
        private const string ErikConversationPage = "1ccff498-5acb-45d9-b704-f478264162e2?PhoneNumberGuid=bba4c227-4367-411e-a440-2973bc6d7551&PersonGuid=06801afd-a0a7-468e-916b-5ab168fcd6be";

        private const string NotificationsPage = "06b3dd8a-f114-436d-a54a-6b29c9f1a5c0";

        /// <summary>
        /// Injected by xUnit. The class is in the "App" collection, so its tests never run in
        /// parallel with the other classes marked the same way.
        /// </summary>
        private readonly AppFixture _app;

        public CommunicationTests( AppFixture app )
        {
            _app = app;
        }

        [Fact]
        public void EmailIsSentToTheRecipients()
        {
            _app.SignInAs( "paul" );
            // Captures the number before "Recipients". For example, "12 Recipients" gives "12",
            // and the confirmation must then read "sent to 12 recipients.".
            var recipients = Regex.Match( _app.Open( EntryPage ), @"(\d+) Recipients" ).Groups[1].Value;
            _app.Type( "Subject", "Picnic" );
            _app.Type( "Message", "Join us for the picnic on Saturday." );
            var screen = _app.Tap( "[ Send ]" );

            Assert.Contains( $"Your email has been sent to {recipients} recipients.", screen );
        }

        [Fact]
        public void TextIsSentFromTheChosenNumber()
        {
            _app.SignInAs( "paul" );
            _app.Open( EntryPage );
            _app.Tap( "[ Text ]" );
            // The chosen sender label combines a name and a number. Only the number part is
            // expected later in the stored communication.
            _app.Select( "From", "Youth Ministry (555) 000-0002" );
            _app.Type( "Message", "Picnic on Saturday at noon." );
            var screen = _app.Tap( "[ Send ]" );

            Assert.Contains( "Your text message has been sent to", screen );
            // ServerData returns a JSON node that is read as an object keyed by record. At least
            // one stored communication must carry both the typed message and the chosen sender
            // number.
            Assert.Contains( CommandTests.ServerData( _app, "Communications" ).AsObject(), c => ( string ) c.Value["Message"] == "Picnic on Saturday at noon." && ( string ) c.Value["FromNumber"] == "(555) 000-0002" );
        }

        [Fact]
        public void EmptyMessageIsNotSent()
        {
            _app.SignInAs( "paul" );
            _app.Open( EntryPage );
            // Sending straight after opening leaves both required fields empty. Validation must
            // stop the send, so neither confirmation text may appear.
            var screen = _app.Tap( "[ Send ]" );

            Assert.Contains( "Subject is required.", screen );
            Assert.Contains( "Message is required.", screen );
            Assert.DoesNotContain( "has been sent", screen );
        }

        [Fact]
        public void RemovedRecipientIsLeftOut()
        {
            _app.SignInAs( "paul" );
            // Parses the count as an integer so it can be reduced by one below.
            var count = int.Parse( Regex.Match( _app.Open( EntryPage ), @"(\d+) Recipients" ).Groups[1].Value );
            _app.Tap( "Recipients / icon: chevron-right" );
            // Deletes one recipient through its swipe action. Every remaining row still shows its
            // own trash icon, so counting icons counts rows. With 5 recipients, 4 icons must
            // remain.
            var screen = _app.Tap( "swipe: icon: trash-alt" );

            Assert.Equal( count - 1, Regex.Matches( screen, "swipe: icon: trash-alt" ).Count );

            _app.Tap( "[ Close ]" );
            // Reopening the entry page after Close must show the lowered count, which proves the
            // removal outlived the list screen.
            Assert.Contains( $"{count - 1} Recipients", _app.Open( EntryPage ) );
        }

        [Fact]
        public void SubscriptionAndPreferenceAreSaved()
        {
            _app.SignInAs( "anna" );
            _app.Open( ListsPage );
            _app.Tap( "Volunteer Updates" );
            // The list page is opened again between actions, so each tap acts on a freshly loaded
            // screen.
            _app.Open( ListsPage );
            _app.Tap( "[ SMS ]" );
            var screen = _app.Open( ListsPage );

            // The regex requires the subscription switch, on its own numbered line right after the
            // list name, to be on.
            Assert.Matches( @"Volunteer Updates\n\s+\[\d+\] switch: on", screen );
            // The SMS segment is expected to be selected at index 1 of the first segment picker
            // found on the shown page.
            Assert.Equal( 1, SegmentPickers()[0].SelectedIndex );
        }

        [Fact]
        public void ConversationListSwitchesNumbers()
        {
            _app.SignInAs( "paul" );
            var screen = _app.Open( ConversationsPage );

            // By default the page lists conversations for the first sender number, whose label is
            // followed by the chevron that opens the number chooser.
            Assert.Contains( "Church Office / icon: chevron-down", screen );
            Assert.Contains( "Ruth Okafor /", screen );

            _app.Tap( "icon: chevron-down" );
            // The second number has no conversations, so the list must show its empty message.
            // Switching back must bring the earlier conversation back.
            screen = _app.Tap( "Youth Ministry" );

            Assert.Contains( "No conversations exist.", screen );

            _app.Tap( "icon: chevron-down" );
            Assert.Contains( "Ruth Okafor /", _app.Tap( "Church Office" ) );
        }

        [Fact]
        public void NewMessageStartsAConversationWithThePersonFound()
        {
            _app.SignInAs( "paul" );
            _app.Open( ConversationsPage );
            _app.Tap( "icon: plus" );
            // Searches by name, then taps the circle beside the result to choose that person. The
            // app must then open a conversation page headed by that person's name.
            _app.Type( "icon: search", "Anna" );
            var screen = _app.Tap( "icon: circle" );

            Assert.Contains( "=== SMS Conversation ===", screen );
            Assert.Contains( "Anna Berg\n", screen );
        }

        [Fact]
        public void MessageIsSentWithASnippet()
        {
            _app.SignInAs( "paul" );
            _app.Open( ErikConversationPage );
            _app.Tap( "icon: sticky-note" );
            // The snippet's text holds a Lava merge field for the nickname. The sent message must
            // appear merged, with the nickname filled in.
            _app.Tap( "{{ Person.NickName }}, thanks" );
            var screen = _app.Tap( "icon: arrow-up" );

            Assert.Contains( "Hi Erik, thanks for reaching out! /", screen );
        }

        [Fact]
        public void PhotoIsSentAsAnAttachment()
        {
            _app.SignInAs( "paul" );
            _app.Open( ErikConversationPage );
            // PickPhoto supplies a solid yellow photo when the camera icon is tapped. The sent
            // message should then show that image.
            ProfileTests.PickPhoto( _app, SkiaSharp.SKColors.Yellow, () => _app.Tap( "icon: camera" ) );

            // Takes the URL of the last image line attributed to the sender, so an image from an
            // earlier run or test is not picked up.
            var url = Regex.Matches( _app.Host.Show(), @"image: (\S+/GetFile\.ashx\S+) / Paul Otieno" ).Last().Groups[1].Value;
            using var client = new HttpClient();
            // Downloads and decodes the stored file. A yellow pixel at (1, 1) proves the server
            // kept the picked photo's content.
            using var photo = SkiaSharp.SKBitmap.Decode( client.GetByteArrayAsync( url ).Result );
            Assert.Equal( SkiaSharp.SKColors.Yellow, photo.GetPixel( 1, 1 ) );
        }

        [Fact]
        public void IncomingTextShowsInTheOpenConversation()
        {
            _app.SignInAs( "paul" );
            _app.Open( ErikConversationPage );

            using var client = new HttpClient();
            // Form fields in the shape the webhook reads: a sender number, the receiving number
            // and the message body.
            var form = new FormUrlEncodedContent( new Dictionary<string, string> { ["From"] = "5550177", ["To"] = "+15550001", ["Body"] = "Is there parking?" } );
            client.PostAsync( _app.ServerUrl + "/Webhooks/Sms.ashx", form ).Result.EnsureSuccessStatusCode();

            var screen = _app.Host.Show();
            // The incoming message reaches the open page asynchronously. The loop re-reads the
            // screen up to 50 times, 100 ms apart, which is about 5 seconds, before the assertion
            // decides.
            for ( var i = 0; i < 50 && !screen.Contains( "Is there parking?" ); i++ )
            {
                Thread.Sleep( 100 );
                screen = _app.Host.Show();
            }

            Assert.Contains( "Is there parking? /", screen );
        }

        [Fact]
        public void ScrollingUpLoadsOlderMessages()
        {
            _app.SignInAs( "paul" );
            // The first page of messages must not yet include the older message. Otherwise the
            // scroll below would prove nothing.
            Assert.DoesNotContain( "Hello, is this the church office?", _app.Open( ErikConversationPage ) );

            // Scrolling to the top must load the earlier messages into the same view.
            var screen = _app.Run( "scroll up" );

            Assert.Contains( "Hello, is this the church office? /", screen );
            Assert.Contains( "Thanks! /", screen );
        }

        [Fact]
        public void OpenedMessageIsShownAndDeletedWhenRead()
        {
            _app.SignInAs( "paul" );
            _app.Open( NotificationsPage );
            // Tapping a notification by its title opens its full text.
            var screen = _app.Tap( "Service time" );

            Assert.Contains( "From next Sunday the service starts at 10am.", screen );

            _app.Tap( "[ Close ]" );
            // After the message is read and closed, reopening the list must no longer show it.
            Assert.DoesNotContain( "Service time", _app.Open( NotificationsPage ) );
        }

        [Fact]
        public void MarkAllReadMarksTheUnreadMessages()
        {
            _app.SignInAs( "anna" );
            // Before marking, the page shows the bell-slash icon class for this user; after
            // confirming Mark All Read it must be gone.
            Assert.Contains( "fa-bell-slash", _app.Open( NotificationsPage ) );

            // The button with an empty label is tapped first, which makes Mark All Read reachable.
            // Yes confirms the prompt.
            _app.Tap( "[  ]" );
            _app.Tap( "[ Mark All Read ]" );
            _app.Tap( "[ Yes ]" );

            Assert.DoesNotContain( "fa-bell-slash", _app.Open( NotificationsPage ) );
        }

        /// <summary>
        /// The segment pickers of the page shown.
        /// </summary>
        private static List<IxroVo.Cms.SegmentPicker> SegmentPickers()
        {
            // Runs on the UI dispatcher because MAUI elements must be read on their own thread. It
            // returns the pickers in visual-tree order.
            return DeviceDispatcher.Current.Invoke( () =>
            {
                var page = Application.Current.Windows[0].Page;
                // Takes the top of the navigation stack. When the stack is empty, LastOrDefault
                // gives null, and the window's root page is used instead.
                var shown = page.Navigation.NavigationStack.LastOrDefault() ?? page;

                return ( ( IVisualTreeElement ) shown ).GetVisualTreeDescendants().OfType<IxroVo.Cms.SegmentPicker>().ToList();
            } );
        }
    }
}
