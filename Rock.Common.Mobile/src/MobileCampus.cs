using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A campus of the organization.
    /// </summary>
    public class MobileCampus
    {
        /// <summary>
        /// The unique identifier of the campus.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The hashed identifier key of the campus.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The latitude of the campus.
        /// </summary>
        public double? Latitude { get; set; }

        /// <summary>
        /// The longitude of the campus.
        /// </summary>
        public double? Longitude { get; set; }

        /// <summary>
        /// The street address.
        /// </summary>
        public string Street1 { get; set; }

        /// <summary>
        /// The city.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// The state.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// The postal code.
        /// </summary>
        public string PostalCode { get; set; }

        /// <summary>
        /// The identifier of the campus's time zone.
        /// </summary>
        public string TimeZone { get; set; }
    }
}
