namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// Which kind of group roles a filter matches.
    /// </summary>
    public enum GroupRoleTypeSpecifier
    {
        /// <summary>
        /// Roles marked as leader roles.
        /// </summary>
        Leader = 0,

        /// <summary>
        /// Roles not marked as leader roles.
        /// </summary>
        NonLeader = 1
    }
}
