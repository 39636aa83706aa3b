/*
 * A group role choice, with its group type id and the member statuses allowed for that role.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class RoleItemBag : ListItemViewModel
    {
        public string GroupTypeId { get; set; }

        public List<ListItemViewModel> Statuses { get; set; }
    }
}
