namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// The strategy to use when pre-selecting a location.
    /// </summary>
    public enum LocationSelectionStrategy
    {
        /// <summary>
        /// Do not pre-select a location.
        /// </summary>
        Ask = 0,

        /// <summary>
        /// Select the location with the most available capacity.
        /// </summary>
        Balance = 1,

        /// <summary>
        /// Select the first location that has available capacity.
        /// </summary>
        FillInOrder = 2
    }
}
