namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The kind of communication a person prefers or a message is sent as.
    /// </summary>
    public enum CommunicationType
    {
        /// <summary>
        /// Use whatever the recipient prefers.
        /// </summary>
        RecipientPreference = 0,

        /// <summary>
        /// Send by email.
        /// </summary>
        Email = 1,

        /// <summary>
        /// Send by text message.
        /// </summary>
        SMS = 2,

        /// <summary>
        /// Send by push notification.
        /// </summary>
        PushNotification = 3,

        /// <summary>
        /// The name the communication entry block uses for sending by text message.
        /// </summary>
        Sms = SMS
    }
}
