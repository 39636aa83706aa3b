using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Reminders.ReminderEdit
{
    /// <summary>
    /// The settings of the reminder edit block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The XAML shown above the form.
        /// </summary>
        public string HeaderTemplate { get; set; }

        /// <summary>
        /// Whether the person the reminder is assigned to can be picked.
        /// </summary>
        public bool ShowAssignTo { get; set; }

        /// <summary>
        /// What happens after saving.
        /// </summary>
        public MobileNavigationActionViewModel SaveNavigationAction { get; set; }
    }
}
