using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// Asks the server to mark several messages as read or unread.
    /// </summary>
    public class MarkMessagesAsReadRequestBag
    {
        /// <summary>
        /// The messages.
        /// </summary>
        public List<string> IdKeys { get; set; }

        /// <summary>
        /// Whether the messages are read.
        /// </summary>
        public bool IsRead { get; set; }
    }
}
