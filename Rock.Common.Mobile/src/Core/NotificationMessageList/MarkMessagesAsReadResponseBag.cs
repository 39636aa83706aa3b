using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// The result of marking several messages.
    /// </summary>
    public class MarkMessagesAsReadResponseBag
    {
        /// <summary>
        /// For each message, by identifier key, whether it was deleted instead.
        /// </summary>
        public Dictionary<string, bool> IsDeleted { get; set; }
    }
}
