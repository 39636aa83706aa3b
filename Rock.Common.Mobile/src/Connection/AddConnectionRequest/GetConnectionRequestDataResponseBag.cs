/*
 * Everything the form needs once an opportunity is chosen: statuses, connectors, default
 * connectors, editable attributes, and placement groups with their roles. The type, opportunity
 * and requester also come back as list items.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionRequestDataResponseBag
    {
        public List<ListItemViewModel> Statuses { get; set; }

        public List<ConnectorBag> Connectors { get; set; }

        public List<ListItemViewModel> DefaultConnectors { get; set; }

        public List<ClientEditableAttributeValueViewModel> Attributes { get; set; }

        public List<PlacementGroupListItemBag> PlacementGroups { get; set; }

        public ConnectionTypeListItemBag ConnectionType { get; set; }

        public ListItemViewModel ConnectionOpportunity { get; set; }

        public ListItemViewModel Requester { get; set; }
    }
}
