using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Core.NotificationMessageList
{
    /// <summary>
    /// What the notification message list loads first.
    /// </summary>
    public class NotificationMessageListInitializationBox
    {
        /// <summary>
        /// The person's messages.
        /// </summary>
        public List<NotificationMessageBag> Messages { get; set; }

        /// <summary>
        /// The components messages may come from, for filtering; the value is the component's identifier key.
        /// </summary>
        public List<ListItemViewModel> ComponentTypes { get; set; }
    }
}
