/*
 * Reply to the opportunities request: the opportunity choices, plus the connection type and
 * requester returned as list items.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionOpportunitiesResponseBag
    {
        public List<ListItemViewModel> ConnectionOpportunities { get; set; }

        public ConnectionTypeListItemBag ConnectionType { get; set; }

        public ListItemViewModel Requester { get; set; }
    }
}
