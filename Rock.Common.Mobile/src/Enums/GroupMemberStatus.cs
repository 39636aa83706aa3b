namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The status of a member within a group.
    /// </summary>
    public enum GroupMemberStatus
    {
        /// <summary>
        /// The member is inactive.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// The member is active.
        /// </summary>
        Active = 1,

        /// <summary>
        /// The member is waiting to be approved.
        /// </summary>
        Pending = 2
    }
}
