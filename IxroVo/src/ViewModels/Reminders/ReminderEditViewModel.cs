using Rock.Common.Mobile.Blocks.Reminders.ReminderEdit;

namespace IxroVo.ViewModels.Reminders
{
    /// <summary>
    /// Contains the <see cref="ReminderEdit.Configuration"/> and <see cref="ReminderEdit.InitializationBox"/>.
    /// </summary>
    public class ReminderEditViewModel : BlockViewModel<Configuration>
    {
    }
}
