/*
 * Two broadcast receivers handle notification intents by reading their extras. The action receiver
 * cancels a posted notification whose id, and optionally tag, travel in the intent extras under
 * "action_notification_id" and "action_notification_tag". The deleted receiver only goes on to
 * read the extras when they are present and non-empty.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Linq;

namespace IxroVo.Droid.Firebase
{
    /// <summary>
    /// This <see cref="BroadcastReceiver"/> is triggered when the "dismiss" notification action is tapped
    /// </summary>
    [BroadcastReceiver]
    public class NotificationActionReceiver : BroadcastReceiver
    {
        /// <inheritdoc />
        public override void OnReceive( Context context, Intent intent )
        {
            Bundle extras = intent.Extras;

            // With no extras there is no id to look up, so the intent is ignored.
            if ( extras != null && !extras.IsEmpty )
            {
                extras.KeySet().ToDictionary( k => k, k => extras.Get( k ).ToString() );
                var notificationManager = context.GetSystemService( Context.NotificationService ) as NotificationManager;
                // -1 is the fallback when the key is missing, so an intent without an id cancels
                // nothing.
                var notificationId = extras.GetInt( "action_notification_id", -1 );

                if ( notificationId != -1 )
                {
                    var notificationTag = extras.GetString( "action_notification_tag", string.Empty );

                    // Android identifies a notification by tag plus id, so one posted with a tag
                    // is removed only by the two-argument Cancel; an empty or missing tag falls
                    // back to the id-only overload.
                    if ( string.IsNullOrEmpty( notificationTag ) )
                    {
                        notificationManager.Cancel( notificationId );
                    }
                    else
                    {
                        notificationManager.Cancel( notificationTag, notificationId );
                    }
                }
            }
        }
    }
}

namespace IxroVo.Droid.Firebase
{
    /// <summary>
    /// This <see cref="BroadcastReceiver"/> is triggered when a posted notification is dismissed by the user
    /// </summary>
    [BroadcastReceiver]
    public class NotificationDeletedReceiver : BroadcastReceiver
    {
        /// <inheritdoc />
        public override void OnReceive( Context context, Intent intent )
        {
            Bundle extras = intent.Extras;

            // The same null-or-empty guard as the action receiver keeps the extras from being read
            // when the intent carries none.
            if ( extras != null && !extras.IsEmpty )
            {
                extras.KeySet().ToDictionary( k => k, k => extras.Get( k ).ToString() );
            }
        }
    }
}
