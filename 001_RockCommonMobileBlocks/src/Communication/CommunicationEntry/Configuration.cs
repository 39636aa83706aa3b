namespace Rock.Common.Mobile.Blocks.Communication.CommunicationEntry
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
