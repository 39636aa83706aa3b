using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// A navigation the app performs after an action, such as after saving.
    /// </summary>
    public class MobileNavigationActionViewModel
    {
        /// <summary>
        /// What kind of navigation to perform.
        /// </summary>
        public MobileNavigationActionType Type { get; set; }

        /// <summary>
        /// How many pages to pop when Type is Pop; one when not set.
        /// </summary>
        public int? PopCount { get; set; }

        /// <summary>
        /// The page to go to when Type is Push, Replace or Show.
        /// </summary>
        public Guid? PageGuid { get; set; }
    }
}
