using System;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderList
{
    /// <summary>
    /// The settings of the reminder list block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The page that adds or edits a reminder.
        /// </summary>
        public Guid? EditPageGuid { get; set; }

        /// <summary>
        /// How many milliseconds a completed reminder stays in a list of incomplete ones; the block picks when not set.
        /// </summary>
        public int? CompletionDisplayDelay { get; set; }
    }
}
