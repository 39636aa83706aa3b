using System;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberList
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets the lava template used to render the block content. In this case it's likely
        /// a list of groups.
        /// </summary>
        /// <value>
        /// The lava template.
        /// </value>
        public string Template { get; set; }

        /// <summary>
        /// Gets or sets the group member detail page.
        /// </summary>
        /// <value>
        /// The group member detail page.
        /// </value>
        public Guid? GroupMemberDetailPage { get; set; }

        /// <summary>
        /// If true then show the role type filter.
        /// </summary>
        public bool ShowGroupRoleTypeFilter { get; set; }

        /// <summary>
        /// If true then show the status filter.
        /// </summary>
        public bool ShowInactiveMembersFilter { get; set; }

        /// <summary>
        /// If true then show the gender filter.
        /// </summary>
        public bool ShowGenderFilter { get; set; }

        /// <summary>
        /// If true then show the unknown as gender filter option.
        /// </summary>
        public bool ShowUnknownAsGenderFilterOption { get; set; }

        /// <summary>
        /// If true then show the consecutive misses filter.
        /// </summary>
        public bool ShowAttendanceFilter { get; set; }

        /// <summary>
        /// If true then show the group type role filter.
        /// </summary>
        public bool ShowGroupRoleFilter { get; set; }

        /// <summary>
        /// If true then show the child group filter.
        /// </summary>
        public bool ShowChildGroupFilter { get; set; }


        /// <summary>
        /// Filtering range for short weeks.
        /// </summary>
        public int? AttendanceFilterShortWeekRange { get; set; }

        /// <summary>
        /// Filtering range for long weeks (i.e. 8 week season).
        /// </summary>
        public int? AttendanceFilterLongWeekRange { get; set; }

        /// <summary>
        /// <para>When <see langword="true"/>, attendance will be calculated across the entire family instead of individuals.</para>
        /// <para>This overrides <see cref="AttendanceFilterOption"/> to <see cref="AttendanceFilterOptionType.None"/> but still shows the active GroupMembers even if they have missed.</para>
        /// </summary>
        public bool GroupByPerson { get; set; }
    }
}
