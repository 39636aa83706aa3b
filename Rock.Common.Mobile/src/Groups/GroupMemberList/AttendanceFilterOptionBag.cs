using System;

using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberList
{
    /// <summary>
    /// The attendance filter chosen on the member list: a filter type plus the Range it is applied
    /// over.
    /// </summary>
    public class AttendanceFilterOptionBag
    {
        /// <summary>
        /// Gets or sets the range.
        /// </summary>
        /// <value>
        /// The range.
        /// </value>
        public int Range { get; set; }

        /// <summary>
        /// Gets or sets the type of the filter.
        /// </summary>
        /// <value>
        /// The type of the filter.
        /// </value>
        public AttendanceFilterOptionType FilterType { get; set; }
    }
}
