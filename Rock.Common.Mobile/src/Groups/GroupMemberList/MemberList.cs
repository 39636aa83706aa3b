using System.Collections.Generic;

using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberList
{
    /// <summary>
    /// Group data for the member list. Members is typed as object, so this contract does not fix
    /// its shape; both ends must agree on it. TotalGroupMemberCount counts the group's members and
    /// is set separately from Members.
    /// </summary>
    public class GroupDetailBag
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the group role types.
        /// </summary>
        /// <value>
        /// The group role types.
        /// </value>
        public List<ViewModel.ListItemViewModel> GroupRoleTypes { get; set; }

        /// <summary>
        /// Gets or sets the group roles.
        /// </summary>
        /// <value>
        /// The group roles.
        /// </value>
        public List<ViewModel.ListItemViewModel> GroupRoles { get; set; }

        /// <summary>
        /// Gets or sets the group members.
        /// </summary>
        /// <value>
        /// The group members.
        /// </value>
        public object Members { get; set; }

        /// <summary>
        /// Gets or sets the total count of Group Members in the Group
        /// </summary>
        /// <value>
        /// The total count of Group Members in the Group.
        /// </value>
        public int TotalGroupMemberCount { get; set; }

        /// <summary>
        /// Gets or sets the child groups.
        /// </summary>
        /// <value>
        /// The child groups.
        /// </value>
        public List<ViewModel.ListItemViewModel> ChildGroups { get; set; }
    }

    /// <summary>
    /// Title plus members, with each member held as a name-to-value dictionary rather than a typed
    /// class.
    /// </summary>
    public class GroupDetails
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the members.
        /// </summary>
        /// <value>
        /// The members.
        /// </value>
        public List<Dictionary<string, object>> Members { get; set; }
    }
}
