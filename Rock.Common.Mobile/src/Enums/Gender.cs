namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The gender of a person.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// The gender is not known.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Male.
        /// </summary>
        Male = 1,

        /// <summary>
        /// Female.
        /// </summary>
        Female = 2
    }
}
