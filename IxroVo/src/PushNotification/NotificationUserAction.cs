/*
 * Immutable description of one notification action: id, title, action type and icon, all set in
 * the constructor. Type defaults to Default and icon to an empty string.
 */
namespace IxroVo.PushNotification
{
    public class NotificationUserAction
    {
        public NotificationUserAction(
            string id,
            string title,
            NotificationActionType type = NotificationActionType.Default,
            string icon = "")
        {
            Id = id;
            Title = title;
            Type = type;
            Icon = icon;
        }

        public string Id { get; }

        public string Title { get; }

        public NotificationActionType Type { get; }

        public string Icon { get; }
    }
}
