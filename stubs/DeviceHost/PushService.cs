// Stands in for the push service (Firebase Cloud Messaging, which can't be reached here) and for the
// Android head's part in it (Droid/MainActivity.OnStart, Droid/PushNotificationHandler): at start the
// app is asked for permission and handed this phone's push token, which it sends to the server; a
// delivered notification goes to the app, which decides whether it is shown, and a shown one sits in
// the phone's notification shade on the text screen, where tapping it opens it in the app.

using IxroVo.Models;
using IxroVo.RestServices;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The phone's push notifications.
    /// </summary>
    public sealed class PushService
    {
        private readonly App _app;
        private readonly TextScreen _screen;

        /// <summary>
        /// Creates the push service of the app shown on the screen.
        /// </summary>
        public PushService( App app, TextScreen screen )
        {
            _app = app;
            _screen = screen;
        }

        /// <summary>
        /// Gets the app's platform utilities (internal to the app): its permission prompt and push token.
        /// </summary>
        private static IPlatformUtils Platform => ( IPlatformUtils ) typeof( App ).Assembly.GetType( "IxroVo.PlatformUtils" ).GetProperty( "Current" ).GetValue( null );

        /// <summary>
        /// What MainActivity.OnStart does: unless the package says not to at launch, asks for permission and hands
        /// the app its push token, which it sends to the server.
        /// </summary>
        public void Start()
        {
            if ( !LocalSettingService.GetCurrentSettings().DoNotEnableNotificationsAtLaunch || AppState.Current.AppValues["core_PushNotificationHasBeenRequested"] is true )
            {
                MainThread.BeginInvokeOnMainThread( async () =>
                {
                    await Platform.RequestPushPermissionAsync();
                    _app.UpdatePushNotificationToken( await Platform.GetPushTokenAsync() );
                    _ = Task.Run( ApplicationApi.UpdatePushNotificationToken );
                } );
            }
        }

        /// <summary>
        /// Delivers a notification, "Title | Message | Key=Value Key=Value ...", as PushNotificationHandler.OnReceived
        /// does: shown unless the app hides it. Returns a message for a hidden one. Call on the UI thread.
        /// </summary>
        public string Deliver( string notification )
        {
            var parts = notification.Split( '|', 3 ).Select( p => p.Trim() ).ToArray();
            var text = $"{parts[0]}: {parts.ElementAtOrDefault( 1 )}";
            var data = ( parts.ElementAtOrDefault( 2 ) ?? string.Empty ).Split( ' ', StringSplitOptions.RemoveEmptyEntries )
                .Select( p => p.Split( '=', 2 ) ).ToDictionary( p => p[0], p => ( object ) p.ElementAtOrDefault( 1 ) );

            if ( !_app.ShouldDisplayNotification( data ) )
            {
                return $"(notification hidden: {text})";
            }

            // Tapped: PushNotificationHandler.OnOpened.
            _screen.Notifications.Add( (text, () => MainThread.BeginInvokeOnMainThread( () => _app.OpenedPushNotificationData( data ) )) );

            return null;
        }
    }
}
