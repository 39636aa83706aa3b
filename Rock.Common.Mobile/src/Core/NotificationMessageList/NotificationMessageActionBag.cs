namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// The action performed when a message is opened.
    /// </summary>
    public class NotificationMessageActionBag
    {
        /// <summary>
        /// What kind of action.
        /// </summary>
        public NotificationMessageActionType Type { get; set; }

        /// <summary>
        /// The text to show, for a Message action.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The URL or page route to open, for a Url action.
        /// </summary>
        public string Url { get; set; }
    }
}
