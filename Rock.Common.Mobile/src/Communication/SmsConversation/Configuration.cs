namespace Rock.Common.Mobile.Blocks.Communication.SmsConversation
{
    /// <summary>
    /// Configuration data for a SMS Conversation Mobile block.
    /// </summary>
    public class Configuration : Content.Configuration
    {
    }
}
