using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// A message of an SMS conversation.
    /// </summary>
    public class ConversationMessageBag
    {
        /// <summary>
        /// The key of the message.
        /// </summary>
        public string MessageKey { get; set; }

        /// <summary>
        /// The key of the conversation.
        /// </summary>
        public string ConversationKey { get; set; }

        /// <summary>
        /// The phone number of the other party.
        /// </summary>
        public string ContactKey { get; set; }

        /// <summary>
        /// The key of the organization's number the message went through.
        /// </summary>
        public string RockContactKey { get; set; }

        /// <summary>
        /// The other party.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// The other party's name.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Whether the other party is only known by their number.
        /// </summary>
        public bool IsNamelessPerson { get; set; }

        /// <summary>
        /// The URL of the other party's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// When the message was sent.
        /// </summary>
        public DateTimeOffset? MessageDateTime { get; set; }

        /// <summary>
        /// Whether the message has been read.
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Whether the message was sent by the organization.
        /// </summary>
        public bool IsOutbound { get; set; }

        /// <summary>
        /// The name of the person who sent an outbound message.
        /// </summary>
        public string OutboundSenderFullName { get; set; }

        /// <summary>
        /// The text.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The files attached.
        /// </summary>
        public List<ConversationAttachmentBag> Attachments { get; set; }
    }
}
