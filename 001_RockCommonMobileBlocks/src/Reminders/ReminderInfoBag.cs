namespace Rock.Common.Mobile.Blocks.Reminders
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class ReminderInfoBag
    {
    }
}
