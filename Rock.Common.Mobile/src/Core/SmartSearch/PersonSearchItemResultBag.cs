namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// A person found by a search.
    /// </summary>
    public class PersonSearchItemResultBag : SearchResultBag
    {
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
        /// The email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// The home address on one line.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The phone number, formatted.
        /// </summary>
        public string PhoneNumberFormatted { get; set; }

        /// <summary>
        /// The connection status, such as Member.
        /// </summary>
        public string ConnectionStatus { get; set; }

        /// <summary>
        /// The color the connection status is shown in.
        /// </summary>
        public string ConnectionStatusColor { get; set; }

        /// <summary>
        /// The age, when known.
        /// </summary>
        public int? Age { get; set; }

        /// <summary>
        /// The spouse's name.
        /// </summary>
        public string SpouseName { get; set; }
    }
}
