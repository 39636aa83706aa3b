using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference;

namespace IxroVo.ViewModels.Groups
{
    /// <summary>
    /// The view model of the group schedule preference block.
    /// </summary>
    public class GroupSchedulePreferenceViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the commands the block's XAML can bind to.
        /// </summary>
        public SchedulePreferenceViewModel SchedulePreference { get; set; }
    }

    /// <summary>
    /// The commands of the group schedule preference block.
    /// </summary>
    public class SchedulePreferenceViewModel
    {
        /// <summary>
        /// Gets or sets the command that shows the preferences.
        /// </summary>
        public ICommand ShowPreferences { get; set; }

        /// <summary>
        /// Gets or sets the command that opens the preference page.
        /// </summary>
        public ICommand PushToPreferencePage { get; set; }
    }
}
