using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleToolbox
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        #region Properties

        /// <summary>
        /// Gets or sets the decline reasons.
        /// </summary>
        /// <value>A list of options to display as decline reasons.</value>
        public List<ListItemViewModel> DeclineReasons { get; set; }

        #endregion
    }
}
