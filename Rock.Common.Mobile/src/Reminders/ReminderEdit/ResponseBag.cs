using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderEdit
{
    /// <summary>
    /// What the reminder edit block loads: the reminder and the types it may have.
    /// </summary>
    public class ResponseBag
    {
        /// <summary>
        /// The reminder, or null for a new one.
        /// </summary>
        public ReminderInfoBag Reminder { get; set; }

        /// <summary>
        /// The types a reminder may have.
        /// </summary>
        public List<ReminderTypeInfoBag> ReminderTypes { get; set; }
    }
}
