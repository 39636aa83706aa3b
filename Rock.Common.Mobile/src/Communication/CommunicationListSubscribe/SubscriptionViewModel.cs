using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Communication.CommunicationListSubscribe
{
    /// <summary>
    /// A communication list and whether the person is subscribed to it.
    /// </summary>
    public class SubscriptionViewModel
    {
        /// <summary>
        /// The communication list.
        /// </summary>
        public Guid CommunicationListGuid { get; set; }

        /// <summary>
        /// The name of the list.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The description of the list.
        /// </summary>
        public string CommunicationListDescription { get; set; }

        /// <summary>
        /// How the person gets the list's messages.
        /// </summary>
        public CommunicationType CommunicationPreference { get; set; }

        /// <summary>
        /// Whether the person is subscribed.
        /// </summary>
        public bool IsSubscribed { get; set; }
    }
}
