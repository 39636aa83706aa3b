namespace IxroVo.PushNotification
{
    /// <summary>
    ///     Represents a push notification response
    /// </summary>
    public class NotificationResponse
    {
        /// <summary>
        ///     Creates a new notification response
        /// </summary>
        /// <param name="data">The notification custom data</param>
        /// <param name="identifier">The notification identifier</param>
        /// <param name="type">The type</param>
        public NotificationResponse(
            IDictionary<string, object> data,
            string identifier = "",
            NotificationCategoryType type = NotificationCategoryType.Default)
        {
            Identifier = identifier;
            Data = data;
            Type = type;
        }

        /// <summary>
        ///     Gets the notification identifier
        /// </summary>
        public string? Identifier { get; }

        /// <summary>
        ///     Gets the notification data
        /// </summary>
        public IDictionary<string, object> Data { get; }

        /// <summary>
        ///     Gets the category type
        /// </summary>
        public NotificationCategoryType Type { get; }
    }
}
