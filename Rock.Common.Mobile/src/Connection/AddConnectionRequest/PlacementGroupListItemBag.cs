/*
 * A placement group choice, carrying its campus, the roles a member may take in it, and its group
 * type id.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class PlacementGroupListItemBag : ListItemViewModel
    {
        public ListItemViewModel Campus { get; set; }

        public List<RoleItemBag> Roles { get; set; }

        public string GroupTypeId { get; set; }
    }
}
