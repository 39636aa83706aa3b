using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard
{
    /// <summary>
    /// A preset filter of reminders shown as a card, such as those due today.
    /// </summary>
    public class FilteredReminderOptionBag
    {
        /// <summary>
        /// The name shown on the card.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The CSS class of the card.
        /// </summary>
        public string CssClass { get; set; }

        /// <summary>
        /// The icon class of the card.
        /// </summary>
        public string IconClass { get; set; }

        /// <summary>
        /// How many reminders match the filter.
        /// </summary>
        public int TotalReminderCount { get; set; }

        /// <summary>
        /// The page parameters that apply the filter.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }
    }
}
