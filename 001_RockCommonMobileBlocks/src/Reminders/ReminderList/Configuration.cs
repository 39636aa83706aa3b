namespace Rock.Common.Mobile.Blocks.Reminders.ReminderList
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
