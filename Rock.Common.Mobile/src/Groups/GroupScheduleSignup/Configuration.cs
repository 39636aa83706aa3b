namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The weeks to show.
        /// </summary>
        public int FutureWeeksToShow { get; set; }
    }
}
