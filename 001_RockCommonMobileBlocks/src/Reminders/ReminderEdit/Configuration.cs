namespace Rock.Common.Mobile.Blocks.Reminders.ReminderEdit
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
