namespace Rock.Common.Mobile.Blocks.Communication.SmsConversationList
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class PhoneNumberBag
    {
    }
}
