using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard
{
    /// <summary>
    /// Data for the reminder dashboard: filter options and reminder types. Neither list has an
    /// initializer, so each is null until the server sets it.
    /// </summary>
    public class ReminderDashboardInfoBag
    {
        /// <summary>
        ///   Gets or sets the filtered reminder options.
        /// </summary>
        /// <value>
        ///   A list of filtered reminder options.
        /// </value>
        public List<FilteredReminderOptionBag> FilteredReminderOptionBags { get; set; }
        
        /// <summary>
        ///   Gets or sets the reminder type options.
        /// </summary>
        /// <value>
        ///   A list of reminder type options.
        /// </value>
        public List<ReminderTypeInfoBag> ReminderTypeInfoBags { get; set; }

    }
}
