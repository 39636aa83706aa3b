using System;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard
{
    /// <summary>
    /// The settings of the reminder dashboard block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The page that lists reminders.
        /// </summary>
        public Guid? ListPageGuid { get; set; }

        /// <summary>
        /// The page that adds or edits a reminder.
        /// </summary>
        public Guid? EditPageGuid { get; set; }

        /// <summary>
        /// Whether the card colors are computed as a pair from the highlight color.
        /// </summary>
        public bool EnableColorPairCalculation { get; set; }
    }
}
