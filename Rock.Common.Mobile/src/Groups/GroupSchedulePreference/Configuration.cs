namespace Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
    }
}
