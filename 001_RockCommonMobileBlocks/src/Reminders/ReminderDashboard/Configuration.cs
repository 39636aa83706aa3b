namespace Rock.Common.Mobile.Blocks.Reminders.ReminderDashboard
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class Configuration
    {
    }
}
