using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderList
{
    /// <summary>
    /// Asks the server for a page of reminders.
    /// </summary>
    public class RequestBag
    {
        /// <summary>
        /// The person whose reminders are listed.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// Only reminders about entities of this type.
        /// </summary>
        public Guid? EntityTypeGuid { get; set; }

        /// <summary>
        /// Only reminders about this entity.
        /// </summary>
        public Guid? EntityGuid { get; set; }

        /// <summary>
        /// Only reminders of this type.
        /// </summary>
        public Guid? ReminderTypeGuid { get; set; }

        /// <summary>
        /// Reminder types left out.
        /// </summary>
        public List<Guid> ExcludedReminderTypes { get; set; }

        /// <summary>
        /// How many reminders to skip.
        /// </summary>
        public int StartIndex { get; set; }

        /// <summary>
        /// How many reminders to return.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The filter.
        /// </summary>
        public FilterBag Filter { get; set; }
    }
}
