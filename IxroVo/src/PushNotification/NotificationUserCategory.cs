/*
 * Pairs a category name with its actions and a category type, which defaults to Default. The
 * caller's list instance is kept, so later changes to that list show through.
 */
namespace IxroVo.PushNotification
{
    public class NotificationUserCategory
    {
        public NotificationUserCategory(string category, List<NotificationUserAction> actions, NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Category = category;
            Actions = actions;
            Type = type;
        }

        public string Category { get; }

        public List<NotificationUserAction> Actions { get; }

        public NotificationCategoryType Type { get; }
    }
}
