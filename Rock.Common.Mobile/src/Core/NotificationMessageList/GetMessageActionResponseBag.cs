namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// What opening a message does.
    /// </summary>
    public class GetMessageActionResponseBag
    {
        /// <summary>
        /// Whether the message was deleted, so it should be removed from the list.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// The action to perform.
        /// </summary>
        public NotificationMessageActionBag Action { get; set; }
    }
}
