using System;

namespace Rock.Common.Mobile.Blocks.Communication.CommunicationEntry
{
    /// <summary>
    /// A recipient of a communication.
    /// </summary>
    public class CommunicationRecipientResponseBag
    {
        /// <summary>
        /// The item of the entity set that holds the recipient.
        /// </summary>
        public Guid EntitySetItemGuid { get; set; }

        /// <summary>
        /// The person.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// The nick name.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// The last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The URL of the person's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// The email address, empty when the person has none.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The number text messages go to, empty when the person has none.
        /// </summary>
        public string SmsNumber { get; set; }
    }
}
