namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// What happens when a notification message is opened.
    /// </summary>
    public enum NotificationMessageActionType
    {
        /// <summary>
        /// A message is shown.
        /// </summary>
        Message = 0,

        /// <summary>
        /// A URL is opened.
        /// </summary>
        Url = 1
    }
}
