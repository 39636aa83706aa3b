using System.Collections.Generic;

using IxroVo.PushNotification;

using IxroVo.Droid.Firebase;

using Xamarin.Forms;

namespace IxroVo.Droid
{
    /// <summary>
    /// Lets the app decide about display, and passes everything on to a default handler.
    /// </summary>
    public class PushNotificationHandler : IPushNotificationHandler
    {
        private readonly MainApplication _mainApplication;
        private readonly DefaultPushNotificationHandler _defaultHandler = new DefaultPushNotificationHandler();

        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationHandler"/> class.
        /// </summary>
        /// <param name="mainApplication">The main application.</param>
        public PushNotificationHandler( MainApplication mainApplication )
        {
            _mainApplication = mainApplication;
        }

        /// <summary>
        /// Called when for error events.
        /// </summary>
        /// <param name="error">The error.</param>
        public void OnError( string error )
        {
            _defaultHandler.OnError( error );
        }

        /// <summary>
        /// Called when for opened events.
        /// </summary>
        /// <param name="response">The response.</param>
        public void OnOpened( NotificationResponse response )
        {
            // A hard cast: if the current Application is not an App or is null, this throws before
            // the default handler runs.
            var app = ( App ) Xamarin.Forms.Application.Current;

            // Queued, not awaited, so the default handler below usually runs before the app sees
            // the data.
            Device.BeginInvokeOnMainThread( () =>
            {
                app.OpenedPushNotificationData( ( IDictionary<string, object> ) response.Data );
            } );

            _defaultHandler.OnOpened( response );
        }

        /// <summary>
        /// Called when for notification events.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void OnReceived( IDictionary<string, object> parameters )
        {
            // A soft cast, so a missing or different Application yields null and the notification
            // is still shown rather than dropped.
            var app = Xamarin.Forms.Application.Current as App;

            if ( app != null )
            {
                // The app's decision runs on the main thread, so display through the default
                // handler happens later, after this method returns.
                Device.BeginInvokeOnMainThread( () =>
                {
                    var displayNotification = app.ShouldDisplayNotification( parameters );
                    if ( displayNotification )
                    {
                        _defaultHandler.OnReceived( parameters );
                    }
                } );
            }
            else
            {
                _defaultHandler.OnReceived( parameters );
            }
        }
    }
}
