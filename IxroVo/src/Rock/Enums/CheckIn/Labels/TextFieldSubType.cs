using System.ComponentModel;

namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Specifies the type of the Text Field Text Sub type.
    /// </summary>
    public enum TextFieldSubType
    {
        /// <summary>
        /// A field that is not auto-populated.
        /// </summary>
        Custom = 0,

        /// <summary>
        /// A field that keeps it's text up-to-date with the attendee information that it is being printed for.
        /// </summary>
        AttendeeInfo = 1,

        /// <summary>
        /// A field that keeps it's text up-to-date with the attendance information that it is being printed for.
        /// </summary>
        [Description( "Check-in Info" )]
        CheckInInfo = 2,

        /// <summary>
        /// A field that keeps it's text up-to-date with the achievement information that it is being printed for.
        /// </summary>
        AchievementInfo = 3
    }
}
