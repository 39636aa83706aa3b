using System;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderList
{
    /// <summary>
    /// Which reminders a reminder list shows.
    /// </summary>
    public class FilterBag
    {
        /// <summary>
        /// Which reminders to show by whether they are complete.
        /// </summary>
        public enum CompletionFilterValue
        {
            /// <summary>
            /// No filter on completion.
            /// </summary>
            All = 0,

            /// <summary>
            /// Reminders that are not complete, due or not.
            /// </summary>
            Incomplete = 1,

            /// <summary>
            /// Reminders that are complete.
            /// </summary>
            Complete = 2,

            /// <summary>
            /// Reminders that are not complete and whose date has passed.
            /// </summary>
            Past = 3,

            /// <summary>
            /// Completed reminders along with the others, as the dashboard's completed card asks.
            /// </summary>
            IncludeCompleted = 4
        }

        /// <summary>
        /// Which reminders to show by when they are due.
        /// </summary>
        public enum DueFilterValue
        {
            /// <summary>
            /// Reminders due at any time.
            /// </summary>
            All = 0
        }

        /// <summary>
        /// Which reminders to show by whether they are complete.
        /// </summary>
        public CompletionFilterValue CompletionFilter { get; set; }

        /// <summary>
        /// Which reminders to show by when they are due.
        /// </summary>
        public DueFilterValue DueFilter { get; set; }

        /// <summary>
        /// Only reminders due on or after this date.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
        /// Only reminders due before this date.
        /// </summary>
        public DateTimeOffset? EndDate { get; set; }

        /// <summary>
        /// Only reminders of this type.
        /// </summary>
        public Guid? ReminderType { get; set; }
    }
}
