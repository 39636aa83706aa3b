/*
 * Block settings for adding a connection request: campus choices, navigation actions to run after
 * saving or cancelling, and whether an opportunity pre-select template exists.
 */
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class Configuration
    {
        public List<ListItemViewModel> Campuses { get; set; }

        public MobileNavigationActionViewModel PostSaveAction { get; set; }

        public MobileNavigationActionViewModel PostCancelAction { get; set; }

        public bool HasOpportunityPreSelectTemplate { get; set; }
    }
}
