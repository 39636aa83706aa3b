namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class ConversationMessageBag
    {
    }
}
