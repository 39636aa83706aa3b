using System;

namespace Rock.Common.Mobile.Blocks.Communication.SmsConversationList
{
    /// <summary>
    /// A phone number the person can hold SMS conversations from.
    /// </summary>
    public class PhoneNumberBag
    {
        /// <summary>
        /// The unique identifier of the number.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The key messages to this number carry.
        /// </summary>
        public string ContactKey { get; set; }

        /// <summary>
        /// The number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// The description of the number.
        /// </summary>
        public string Description { get; set; }
    }
}
