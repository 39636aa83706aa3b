namespace IxroVo.Security
{
    /// <summary>
    /// The groups of people an authorization rule can name instead of a role.
    /// </summary>
    public enum SpecialRole
    {
        /// <summary>No special role.</summary>
        None = 0,

        /// <summary>Everybody.</summary>
        AllUsers = 1,

        /// <summary>Everybody who is logged in.</summary>
        AllAuthenticatedUsers = 2,

        /// <summary>Everybody who is not logged in.</summary>
        AllUnAuthenticatedUsers = 3
    }
}
