/*
 * Broadcast receiver for notification actions that dismisses the notification named in the intent
 * extras.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Linq;

namespace IxroVo.Droid.Firebase
{
    [BroadcastReceiver]
    public class NotificationActionReceiver : BroadcastReceiver
    {
        public override void OnReceive( Context context, Intent intent )
        {
            var extras = intent.Extras;
            if ( extras != null && !extras.IsEmpty )
            {
                var parameters = extras.KeySet().ToDictionary( k => k, k => extras.Get( k ).ToString() );

                var manager = context.GetSystemService( Context.NotificationService ) as NotificationManager;
                // -1 is the default when the extra is missing, and in that case nothing is
                // cancelled.
                var id = extras.GetInt( "action_notification_id", -1 );

                if ( id != -1 )
                {
                    var tag = extras.GetString( "action_notification_tag" );
                    // Without a tag, the notification is cancelled by id alone; with one, Android
                    // matches the tag and id pair the notification was posted with.
                    if ( tag == null )
                        manager.Cancel( id );
                    else
                        manager.Cancel( tag, id );
                }
            }
        }
    }
}
