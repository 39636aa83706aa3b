namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// The result of marking a message.
    /// </summary>
    public class MarkMessageAsReadResponseBag
    {
        /// <summary>
        /// Whether the message was deleted instead, so it should be removed from the list.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
