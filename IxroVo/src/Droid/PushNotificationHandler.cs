/*
 * Handles push notification callbacks by passing each one to a default handler. Before that, the
 * app gets to act on opened notifications and to decide whether received ones are shown.
 */
using Android.Content;
using Android.OS;

using NotificationResponse = IxroVo.PushNotification.NotificationResponse;

using IxroVo.Droid.Firebase;
using IxroVo.PushNotification;
using MauiApp = Microsoft.Maui.Controls.Application;

namespace IxroVo.Droid
{
    public class PushNotificationHandler : IPushNotificationHandler
    {
        private readonly DefaultPushNotificationHandler _defaultHandler = new DefaultPushNotificationHandler();

        public PushNotificationHandler()
        {
        }


        public void OnError( string error )
        {
            ( ( IPushNotificationHandler ) _defaultHandler ).OnError( error );
        }

        public void OnOpened( NotificationResponse response )
        {
            var app = ( App ) MauiApp.Current;

            // The app's handling is moved to the main thread, while the default handler's OnOpened
            // below runs on the calling thread.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () =>
            {
                app.OpenedPushNotificationData( response.Data );
            } );

            ( ( IPushNotificationHandler ) _defaultHandler ).OnOpened( response );
        }

        public void OnReceived( IDictionary<string, object> parameters )
        {
            var currentApp = MauiApp.Current;
            // When the current application is not this app's App type, the notification always
            // goes straight to the default handler.
            if ( currentApp is App app )
            {
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread( () =>
                {
                    // Display is decided on the main thread. When the app declines, the default
                    // handler never sees the notification.
                    if ( app.ShouldDisplayNotification( parameters ) )
                    {
                        ( ( IPushNotificationHandler ) _defaultHandler ).OnReceived( parameters );
                    }
                } );
            }
            else
            {
                ( ( IPushNotificationHandler ) _defaultHandler ).OnReceived( parameters );
            }
        }

    }
}
