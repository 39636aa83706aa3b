namespace Rock.Common.Mobile.Blocks.CheckIn
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
