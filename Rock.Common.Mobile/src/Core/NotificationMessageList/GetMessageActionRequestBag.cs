namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// Asks the server what opening a message does.
    /// </summary>
    public class GetMessageActionRequestBag
    {
        /// <summary>
        /// The message.
        /// </summary>
        public string IdKey { get; set; }

        /// <summary>
        /// Whether to mark the message as read.
        /// </summary>
        public bool IsRead { get; set; }
    }
}
