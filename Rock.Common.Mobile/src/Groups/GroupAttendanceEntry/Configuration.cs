using System;

namespace Rock.Common.Mobile.Blocks.Groups.GroupAttendanceEntry
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets a value indicating whether [allow any date selection].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow any date selection]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowAnyDateSelection { get; set; } 
        /// <summary>
        /// Gets or sets a value indicating whether [show save button].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show save button]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSaveButton { get; set; } 
        /// <summary>
        /// Gets or sets the save redirect page.
        /// </summary>
        /// <value>
        /// The save redirect page.
        /// </value>
        public Guid? SaveRedirectPage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show attendance notes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show attendance notes]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAttendanceNotes { get; set; }
        /// <summary>
        /// Gets or sets the attendance note label.
        /// </summary>
        /// <value>
        /// The attendance note label.
        /// </value>
        public string AttendanceNoteLabel { get; set; }
    }
}
