using System;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// A person who can be the connector of a connection request.
    /// </summary>
    public class ConnectorItemViewModel
    {
        /// <summary>
        /// The person alias unique identifier of the connector.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The first name of the connector.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name of the connector.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The URL of the connector's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// The campus the connector serves; null for every campus.
        /// </summary>
        public Guid? CampusGuid { get; set; }

        /// <summary>
        /// The connection type the connector serves; null for every type.
        /// </summary>
        public Guid? ConnectionTypeGuid { get; set; }
    }
}
