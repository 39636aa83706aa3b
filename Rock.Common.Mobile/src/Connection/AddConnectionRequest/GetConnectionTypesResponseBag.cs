/*
 * Reply listing connection types, each with its follow-up flag, plus the requester as a list item.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionTypesResponseBag
    {
        public List<ConnectionTypeListItemBag> ConnectionTypes { get; set; }

        public ListItemViewModel Requester { get; set; }
    }
}
