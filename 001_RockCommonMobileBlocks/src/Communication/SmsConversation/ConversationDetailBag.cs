namespace Rock.Common.Mobile.Blocks.Communication.SmsConversation
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class ConversationDetailBag
    {
    }
}
