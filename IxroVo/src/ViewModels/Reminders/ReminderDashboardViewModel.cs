using Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard;
using System.Collections.Generic;

namespace IxroVo.ViewModels.Reminders
{
    /// <summary>
    /// Contains the <see cref="ReminderDashboard.Configuration"/> and <see cref="ReminderDashboard.InitializationBox"/>.
    /// </summary>
    public class ReminderDashboardViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the list of <see cref="ReminderTypeInfoBag"/> objects for the Reminder Dashboard.
        /// </summary>
        /// <value>
        /// A list of <see cref="ReminderTypeInfoBag"/> objects for the Reminder Dashboard.
        /// </value>
        public List<Rock.Common.Mobile.Blocks.Reminders.ReminderTypeInfoBag> ReminderTypes { get; set; }

        /// <summary>
        /// Gets or sets the list of <see cref="FilteredReminderOptionBag"/> objects for the Reminder Dashboard.
        /// </summary>
        /// <value>
        /// A list of FilteredReminderOptionBag objects for the Reminder Dashboard.
        /// </value>
        public List<FilteredReminderOptionBag> FilteredReminderOptionInfoBags { get; set; }
    }
}
