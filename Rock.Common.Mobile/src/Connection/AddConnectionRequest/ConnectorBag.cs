/*
 * List item for a connector, adding first and last name, the connector group's campus id as a
 * string, and an optional campus GUID.
 */
using System;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class ConnectorBag : ListItemViewModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ConnectorGroupCampusId { get; set; }

        public Guid? CampusGuid { get; set; }
    }
}
