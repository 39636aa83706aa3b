namespace IxroVo.PushNotification
{
    /// <summary>
    /// The kind of a push notification category.
    /// </summary>
    public enum NotificationCategoryType
    {
        /// <summary>A plain notification.</summary>
        Default = 0
    }
}
