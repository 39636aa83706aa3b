namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines the mode for the family search field.
    /// </summary>
    public enum FamilySearchMode
    {
        /// <summary>
        /// Uses the Phone search field.
        /// </summary>
        PhoneNumber = 0,

        /// <summary>
        /// Uses the Name search field.
        /// </summary>
        Name = 1,

        /// <summary>
        /// Uses the both the Name and Phone search fields.
        /// </summary>
        NameAndPhone = 2,

        /// <summary>
        /// Uses the Scanned Id field.
        /// </summary>
        ScannedId = 3,

        /// <summary>
        /// Uses the FamilyId (encoded name in value) field.
        /// </summary>
        FamilyId = 4
    }
}
