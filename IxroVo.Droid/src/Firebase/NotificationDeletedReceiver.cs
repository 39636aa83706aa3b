using Android.Content;
using Android.OS;
using System.Linq;

namespace IxroVo.Droid.Firebase
{
    // NOTE: Left as a placeholder so it can be manually added if needed by the implementor for custom handling
    [BroadcastReceiver]
    public class NotificationDeletedReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Reads the extras of a dismissed notification into a string dictionary. An intent with no
        /// extras is ignored.
        /// </summary>
        public override void OnReceive( Context context, Intent intent )
        {
            var extras = intent.Extras;
            if ( extras != null && !extras.IsEmpty )
            {
                var parameters = extras.KeySet().ToDictionary( k => k, k => extras.Get( k ).ToString() );
            }
        }
    }
}
