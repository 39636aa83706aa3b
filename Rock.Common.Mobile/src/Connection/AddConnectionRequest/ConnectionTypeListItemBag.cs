/*
 * List item for a connection type, with a flag for whether future follow-up is enabled for that
 * type.
 */
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class ConnectionTypeListItemBag : ListItemViewModel
    {
        public bool EnableFutureFollowup { get; set; }
    }
}
