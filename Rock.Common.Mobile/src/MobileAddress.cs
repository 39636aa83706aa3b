namespace Rock.Common.Mobile
{
    /// <summary>
    /// A postal address as the server and the app exchange it.
    /// </summary>
    public class MobileAddress
    {
        /// <summary>
        /// The first line of the street address.
        /// </summary>
        public string Street1 { get; set; }

        /// <summary>
        /// The city.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// The state or region.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// The postal code.
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// The country code.
        /// </summary>
        public string Country { get; set; }
    }
}
