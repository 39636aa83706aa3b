namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines the different types of auto-select screens.
    /// </summary>
    public enum AutoSelectMode
    {
        /// <summary>
        /// People selection only.
        /// </summary>
        PeopleOnly = 0,

        /// <summary>
        /// People, area and group and location selection.
        /// </summary>
        PeopleAndAreaGroupLocation = 1
    }
}
