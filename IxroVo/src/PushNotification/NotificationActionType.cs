namespace IxroVo.PushNotification
{
    /// <summary>
    /// The kind of an action shown on a push notification.
    /// </summary>
    public enum NotificationActionType
    {
        /// <summary>A plain action.</summary>
        Default = 0
    }
}
