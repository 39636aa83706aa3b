using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.CheckIn
{
    /// <summary>
    /// The settings of the check-in block; page parameters are used for those left empty.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The identifier key of the kiosk checking in.
        /// </summary>
        public string KioskId { get; set; }

        /// <summary>
        /// The identifier key of the check-in configuration.
        /// </summary>
        public string ConfigurationTemplateId { get; set; }

        /// <summary>
        /// The identifier keys of the areas checked in to.
        /// </summary>
        public List<string> AreaIds { get; set; }

        /// <summary>
        /// The identifier keys of the locations checked in to.
        /// </summary>
        public List<string> LocationIds { get; set; }

        /// <summary>
        /// The XAML shown when nobody is logged in.
        /// </summary>
        public string LoginScreenTemplate { get; set; }

        /// <summary>
        /// The XAML shown while loading.
        /// </summary>
        public string LoadingScreenTemplate { get; set; }

        /// <summary>
        /// The suffixes a new person may have.
        /// </summary>
        public List<ListItemViewModel> SuffixValues { get; set; }

        /// <summary>
        /// The grades a new person may be in.
        /// </summary>
        public List<ListItemViewModel> GradeValues { get; set; }
    }
}
