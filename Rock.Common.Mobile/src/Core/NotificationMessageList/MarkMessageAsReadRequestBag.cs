namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// Asks the server to mark a message as read or unread.
    /// </summary>
    public class MarkMessageAsReadRequestBag
    {
        /// <summary>
        /// The message.
        /// </summary>
        public string IdKey { get; set; }

        /// <summary>
        /// Whether the message is read.
        /// </summary>
        public bool IsRead { get; set; }
    }
}
