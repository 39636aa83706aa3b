/*
 * Firebase messaging service that flattens each incoming message into one dictionary for the app's
 * notification handler. When the token is refreshed, it subscribes to the topics again, then
 * stores and registers the new token.
 */
using Firebase.Messaging;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace IxroVo.Droid.Firebase
{
    [Service( Exported = true )]
    [IntentFilter( new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived( RemoteMessage message )
        {
            var data = new Dictionary<string, object>();

            var notification = message.GetNotification();

            if ( notification != null )
            {
                // Notification fields go in first under fixed keys, and null or empty strings are
                // skipped.
                AddIfNotEmpty( data, "body", notification.Body );
                AddIfNotEmpty( data, "body_loc_key", notification.BodyLocalizationKey );
                AddIfNotEmpty( data, "title", notification.Title );
                AddIfNotEmpty( data, "title_loc_key", notification.TitleLocalizationKey );

                AddIfNotEmpty( data, "tag", notification.Tag );
                AddIfNotEmpty( data, "sound", notification.Sound );
                AddIfNotEmpty( data, "link_path", notification.Link?.Path );
                AddIfNotEmpty( data, "click_action", notification.ClickAction );
                AddIfNotEmpty( data, "color", notification.Color );

                var bodyloc_args = notification.GetBodyLocalizationArgs();
                // Argument arrays are added only when they hold at least one entry.
                if ( bodyloc_args != null && bodyloc_args.Any() )
                {
                    data.Add( "body_loc_args", bodyloc_args );
                }

                var titleloc_args = notification.GetTitleLocalizationArgs();
                if ( titleloc_args != null && titleloc_args.Any() )
                {
                    data.Add( "title_loc_args", titleloc_args );
                }
            }

            foreach ( var d in message.Data )
            {
                // Data payload keys are added only where no notification field used the key, so a
                // payload "title" is dropped when the notification has its own title.
                if ( !data.ContainsKey( d.Key ) )
                    data.Add( d.Key, d.Value );
            }

            // With no handler set, the dictionary is built and then discarded.
            PushNotificationManager.Instance.NotificationHandler?.OnReceived( data );
        }

        public override void OnNewToken( string newToken )
        {
            // Topics recorded by the manager are subscribed again under the new token.
            foreach ( var t in PushNotificationManager.Instance.SubscribedTopics )
            {
                FirebaseMessaging.Instance.SubscribeToTopic( t );
            }


            var prefs = Android.App.Application.Context.GetSharedPreferences( "Plugin.FirebasePushNotification", Android.Content.FileCreationMode.Private );
            var editor = prefs.Edit();
            editor.PutString( "FirebaseTokenKey", newToken );
            // Commit writes the preferences synchronously, before the token is passed on for
            // registration.
            editor.Commit();

            PushNotificationManager.RegisterToken( newToken );
        }

        private void AddIfNotEmpty( Dictionary<string, object> dictionary, string key, string value )
        {
            if ( !string.IsNullOrEmpty( value ) )
                dictionary.Add( key, value );
        }
    }
}
