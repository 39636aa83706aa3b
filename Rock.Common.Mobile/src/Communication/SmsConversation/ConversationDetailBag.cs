using System;
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Communication.SmsConversation
{
    /// <summary>
    /// An SMS conversation with a person: who they are and the messages so far.
    /// </summary>
    public class ConversationDetailBag
    {
        /// <summary>
        /// The key of the conversation.
        /// </summary>
        public string ConversationKey { get; set; }

        /// <summary>
        /// The person.
        /// </summary>
        public Guid? PersonGuid { get; set; }

        /// <summary>
        /// The person's name.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Whether the person is only known by their number.
        /// </summary>
        public bool IsNamelessPerson { get; set; }

        /// <summary>
        /// The person's phone number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The URL of the person's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// The messages, oldest first.
        /// </summary>
        public List<ConversationMessageBag> Messages { get; set; }

        /// <summary>
        /// The snippets that can be put in a message; the value is the snippet's Guid.
        /// </summary>
        public List<ListItemViewModel> Snippets { get; set; }
    }
}
