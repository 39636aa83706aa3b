using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Groups.GroupAttendanceEntry
{
    /// <summary>
    /// One person on the attendance list, identified by PersonGuid. Attended defaults to false.
    /// </summary>
    public class Attendee
    {
        /// <summary>
        /// Gets or sets the person unique identifier.
        /// </summary>
        /// <value>
        /// The person unique identifier.
        /// </value>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name{ get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Attendee"/> is attended.
        /// </summary>
        /// <value>
        ///   <c>true</c> if attended; otherwise, <c>false</c>.
        /// </value>
        public bool Attended { get; set; }
    }

    /// <summary>
    /// The occurrence being edited. Date is the occurrence shown, and Dates holds the choices for
    /// the date picker. DidNotMeet true means the group did not meet on Date.
    /// </summary>
    public class GroupData
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public string Header { get; set; }

        /// <summary>
        /// Gets the attendance date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// Gets the dates that appear in the filter drop down list.
        /// </summary>
        public List<DateTimeOffset> Dates { get; set; }

        /// <summary>
        /// Indicates whether the group met on the specified date.
        /// </summary>
        /// <value>
        /// <c>true</c> if did not meet; otherwise, <c>false</c>.
        /// </value>
        public bool DidNotMeet { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        /// <value>
        /// The notes.
        /// </value>
        public string Notes { get; set; }

        /// <summary>
        /// It has no initializer, so it is null until set.
        /// </summary>
        public List<Attendee> Attendees { get; set; }
    }
}
