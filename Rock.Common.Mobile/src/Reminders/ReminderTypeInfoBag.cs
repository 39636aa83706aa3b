using System;

namespace Rock.Common.Mobile.Blocks.Reminders
{
    /// <summary>
    /// A reminder type with the count of the person's reminders of that type.
    /// </summary>
    public class ReminderTypeInfoBag
    {
        /// <summary>
        /// The unique identifier of the reminder type.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name of the reminder type.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The color the reminder type is highlighted with.
        /// </summary>
        public string HighlightColor { get; set; }

        /// <summary>
        /// How many reminders of this type the person has.
        /// </summary>
        public int TotalReminderCount { get; set; }
    }
}
