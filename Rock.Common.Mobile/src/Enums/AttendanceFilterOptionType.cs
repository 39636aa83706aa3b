using System.ComponentModel;

namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// How group members are filtered by their attendance.
    /// </summary>
    public enum AttendanceFilterOptionType
    {
        /// <summary>
        /// No attendance filter.
        /// </summary>
        None = 0,

        /// <summary>
        /// Members who attended within the range.
        /// </summary>
        [Description( "Attended" )]
        Attended = 1,

        /// <summary>
        /// Members who did not attend within the range.
        /// </summary>
        [Description( "Absent" )]
        Absent = 2,

        /// <summary>
        /// Members who attended, and members with no attendance at all.
        /// </summary>
        [Description( "Attended or No Record" )]
        AttendanceAndNone = 3
    }
}
