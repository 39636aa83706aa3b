namespace Rock.Common.Mobile.Blocks.Groups.GroupRegistration
{
    /// <summary>
    /// Which family members may be registered along with the person.
    /// </summary>
    public enum FamilyOption
    {
        /// <summary>
        /// Only the person registers.
        /// </summary>
        None = 0,

        /// <summary>
        /// The person's children may be registered too.
        /// </summary>
        Families = 1,

        /// <summary>
        /// The person's spouse may be registered too.
        /// </summary>
        Couples = 2,

        /// <summary>
        /// The person's spouse, who is required, and children may be registered too.
        /// </summary>
        CouplesAndFamilies = 3
    }
}
