namespace Rock.Common.Mobile.Blocks.Communication.CommunicationListSubscribe
{
    /// <summary>
    /// The settings of the communication list subscribe block.
    /// </summary>
    public class Configuration : Content.Configuration
    {
        /// <summary>
        /// Whether the description of each list is shown.
        /// </summary>
        public bool ShowDescription { get; set; }

        /// <summary>
        /// Whether the person can pick how they get each list's messages.
        /// </summary>
        public bool ShowMediumPreference { get; set; }

        /// <summary>
        /// Whether push notification is offered as a way to get messages.
        /// </summary>
        public bool ShowPushNotificationsAsMediumPreference { get; set; }
    }
}
