using System;

namespace Rock.Common.Mobile.Blocks.Communication.CommunicationEntry
{
    /// <summary>
    /// A phone number text messages can be sent from.
    /// </summary>
    public class PhoneNumberBag
    {
        /// <summary>
        /// The unique identifier of the number.
        /// </summary>
        public Guid Guid { get; set; }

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
