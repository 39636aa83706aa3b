namespace Rock.Common.Mobile.Blocks.Groups.GroupFinder
{
    /// <summary>
    /// The part of the day a group meets in.
    /// </summary>
    public enum TimePeriodOfDay
    {
        /// <summary>
        /// Before noon.
        /// </summary>
        Morning = 0,

        /// <summary>
        /// From noon until 5 PM.
        /// </summary>
        Afternoon = 1,

        /// <summary>
        /// From 5 PM on.
        /// </summary>
        Evening = 2
    }
}
