using System;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// A time the person can sign up to serve at.
    /// </summary>
    public class PersonScheduleSignUpViewModel
    {
        /// <summary>
        /// The schedule.
        /// </summary>
        public Guid ScheduleGuid { get; set; }

        /// <summary>
        /// When the schedule occurs.
        /// </summary>
        public DateTimeOffset ScheduledDateTime { get; set; }

        /// <summary>
        /// The location the person prefers, or null for no preference.
        /// </summary>
        public Guid? LocationGuid { get; set; }
    }
}
