using System;
using System.Collections.Generic;

using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberList
{
    /// <summary>
    /// Represents the context in which a request should be evaluated.
    /// </summary>
    public class FilterBag
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not to include inactive group members.
        /// </summary>
        public bool IncludeInactive { get; set; }

        /// <summary>
        /// Gets or sets the list of selected group member roles to include in the filter.
        /// </summary>
        public List<GroupRoleTypeSpecifier> SelectedGroupTypeRoles { get; set; }

        /// <summary>
        /// Gets or sets the list of selected group roles to include in the filter.
        /// </summary>
        public List<Guid> SelectedGroupRoles { get; set; }

        /// <summary>
        /// Gets or sets the list of selected child groups to include in the filter.
        /// </summary>
        public List<Guid> SelectedChildGroups { get; set; }

        /// <summary>
        /// Gets or sets the list of selected genders to include in the filter.
        /// </summary>
        public List<Gender> SelectedGenders { get; set; }

        /// <summary>
        /// Gets or sets the selected attendance option; tracks both the consecutive misses and the range.
        /// </summary>
        public AttendanceFilterOptionBag SelectedAttendance { get; set; }
    }
}
