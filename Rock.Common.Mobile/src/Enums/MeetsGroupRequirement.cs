namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// Whether a person meets a requirement of a group.
    /// </summary>
    public enum MeetsGroupRequirement
    {
        /// <summary>
        /// The requirement is not met.
        /// </summary>
        NotMet = 0,

        /// <summary>
        /// The requirement is met.
        /// </summary>
        Meets = 1,

        /// <summary>
        /// The requirement is met, with a warning.
        /// </summary>
        MeetsWithWarning = 2
    }
}
