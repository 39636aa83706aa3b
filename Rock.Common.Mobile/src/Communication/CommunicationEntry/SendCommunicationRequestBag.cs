using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Communication.CommunicationEntry
{
    /// <summary>
    /// Asks the server to send a communication to the people of an entity set.
    /// </summary>
    public class SendCommunicationRequestBag
    {
        /// <summary>
        /// Whether to send email or a text message.
        /// </summary>
        public CommunicationType CommunicationType { get; set; }

        /// <summary>
        /// The entity set holding the recipients.
        /// </summary>
        public Guid EntitySetGuid { get; set; }

        /// <summary>
        /// The email address sent from.
        /// </summary>
        public string FromEmail { get; set; }

        /// <summary>
        /// The name sent from.
        /// </summary>
        public string FromName { get; set; }

        /// <summary>
        /// The phone number text messages are sent from.
        /// </summary>
        public Guid FromNumberGuid { get; set; }

        /// <summary>
        /// The reply-to address.
        /// </summary>
        public string ReplyTo { get; set; }

        /// <summary>
        /// The subject of the email.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// The message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// A file attached to the email.
        /// </summary>
        public Guid? FileAttachmentGuid { get; set; }

        /// <summary>
        /// An image attached to the message.
        /// </summary>
        public Guid? ImageAttachmentGuid { get; set; }

        /// <summary>
        /// Whether to send to the recipients' parents too.
        /// </summary>
        public bool SendToParents { get; set; }

        /// <summary>
        /// Whether this is a bulk communication.
        /// </summary>
        public bool IsBulk { get; set; }

        /// <summary>
        /// The most recipients allowed.
        /// </summary>
        public int? MaxRecipients { get; set; }

        /// <summary>
        /// More email addresses to send to.
        /// </summary>
        public List<string> AdditionalEmailRecipients { get; set; }
    }
}
