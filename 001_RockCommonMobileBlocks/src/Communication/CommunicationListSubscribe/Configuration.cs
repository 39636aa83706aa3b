namespace Rock.Common.Mobile.Blocks.Communication.CommunicationListSubscribe
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
