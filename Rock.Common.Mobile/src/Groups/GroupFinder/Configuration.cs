using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupFinder
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets whether to show campus filter.
        /// </summary>
        public bool ShowCampusFilter { get; set; }
        /// <summary>
        /// Gets or sets whether to show day of week filter.
        /// </summary>
        public bool ShowDayOfWeekFilter { get; set; }
        /// <summary>
        /// Gets or sets whether to show time period filter.
        /// </summary>
        public bool ShowTimePeriodFilter { get; set; }
        /// <summary>
        /// Gets or sets the campuses.
        /// </summary>
        /// <value>
        /// The campuses.
        /// </value>
        public List<ListItemViewModel> Campuses { get; set; }
        /// <summary>
        /// Gets or sets the results transition.
        /// </summary>
        /// <value>
        /// The results transition.
        /// </value>
        public GroupFinderTransition ResultsTransition { get; set; }
        /// <summary>
        /// Gets or sets the attributes to use for filtering.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public List<ClientEditableAttributeValueViewModel> Attributes { get; set; }

        /// <summary>
        /// Sent to the client as-is. It is null when the server does not set it.
        /// </summary>
        public string SearchHeader { get; set; }

        /// <summary>
        /// Defaults to false, so the location filter stays hidden unless the server turns it on. A
        /// chosen location travels in GroupFilter.Location.
        /// </summary>
        public bool ShowLocationFilter { get; set; }
    }
}
