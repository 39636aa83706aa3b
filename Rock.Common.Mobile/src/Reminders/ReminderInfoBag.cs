using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Reminders
{
    /// <summary>
    /// A reminder.
    /// </summary>
    public class ReminderInfoBag
    {
        /// <summary>
        /// The unique identifier of the reminder.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name of the entity the reminder is about.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The type of the reminder.
        /// </summary>
        public Guid ReminderTypeGuid { get; set; }

        /// <summary>
        /// The name of the type of the reminder.
        /// </summary>
        public string ReminderTypeName { get; set; }

        /// <summary>
        /// When the reminder is due.
        /// </summary>
        public DateTimeOffset? ReminderDate { get; set; }

        /// <summary>
        /// The type of the entity the reminder is about.
        /// </summary>
        public Guid EntityTypeGuid { get; set; }

        /// <summary>
        /// The name of the type of the entity.
        /// </summary>
        public string EntityTypeName { get; set; }

        /// <summary>
        /// The entity the reminder is about.
        /// </summary>
        public Guid? EntityGuid { get; set; }

        /// <summary>
        /// The page parameters that show the entity's detail.
        /// </summary>
        public Dictionary<string, object> EntityDetailParameters { get; set; }

        /// <summary>
        /// The note of the reminder.
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// The URL of the entity's photo.
        /// </summary>
        public string PhotoUrl { get; set; }

        /// <summary>
        /// Whether the reminder is complete.
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        /// How many days after completion the reminder comes back.
        /// </summary>
        public int? RenewPeriodDays { get; set; }

        /// <summary>
        /// How many times the reminder comes back.
        /// </summary>
        public int? RenewMaxCount { get; set; }

        /// <summary>
        /// The person alias the reminder is assigned to.
        /// </summary>
        public Guid? AssignedToPrimaryAliasGuid { get; set; }
    }
}
