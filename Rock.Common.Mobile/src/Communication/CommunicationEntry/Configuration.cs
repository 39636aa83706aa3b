using System;

namespace Rock.Common.Mobile.Blocks.Communication.CommunicationEntry
{
    /// <summary>
    /// The settings of the communication entry block; page parameters of the same names override most of them.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Whether email can be sent.
        /// </summary>
        public bool EnableEmail { get; set; }

        /// <summary>
        /// Whether text messages can be sent.
        /// </summary>
        public bool EnableSms { get; set; }

        /// <summary>
        /// Whether the sender's name can be changed.
        /// </summary>
        public bool ShowFromName { get; set; }

        /// <summary>
        /// Whether the reply-to address can be changed.
        /// </summary>
        public bool ShowReplyTo { get; set; }

        /// <summary>
        /// Whether the message can be sent to the recipients' parents too.
        /// </summary>
        public bool ShowSendToParents { get; set; }

        /// <summary>
        /// Whether the communication is a bulk communication.
        /// </summary>
        public bool IsBulk { get; set; }

        /// <summary>
        /// The most characters a text message may have; 0 for no limit.
        /// </summary>
        public int SmsCharacterLimit { get; set; }

        /// <summary>
        /// Whether more email addresses can be added.
        /// </summary>
        public bool AreAdditionalEmailRecipientsAllowed { get; set; }

        /// <summary>
        /// The page a recipient's profile is shown on.
        /// </summary>
        public Guid? PersonProfilePageGuid { get; set; }
    }
}
