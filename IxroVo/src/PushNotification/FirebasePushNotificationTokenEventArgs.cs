/*
 * Event args that carry a push token string, fixed when the object is constructed.
 */
namespace IxroVo.PushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public string Token { get; }

        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }
    }
}
