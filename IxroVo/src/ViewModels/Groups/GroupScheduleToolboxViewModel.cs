using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Groups.GroupScheduleToolbox;

namespace IxroVo.ViewModels.Groups
{
    /// <summary>
    /// The view model of the group schedule toolbox block.
    /// </summary>
    public class GroupScheduleToolboxViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the commands the block's XAML can bind to.
        /// </summary>
        public ScheduleToolboxViewModel ScheduleToolbox { get; set; }
    }

    /// <summary>
    /// The commands of the group schedule toolbox block.
    /// </summary>
    public class ScheduleToolboxViewModel
    {
        /// <summary>
        /// Gets or sets the command that confirms an attendance.
        /// </summary>
        public ICommand ConfirmAttend { get; set; }

        /// <summary>
        /// Gets or sets the command that declines an attendance.
        /// </summary>
        public ICommand DeclineAttend { get; set; }

        /// <summary>
        /// Gets or sets the command that shows the confirm or decline sheet.
        /// </summary>
        public ICommand PushScheduleConfirmModal { get; set; }

        /// <summary>
        /// Gets or sets the command that sets an attendance back to pending.
        /// </summary>
        public ICommand SetPending { get; set; }
    }
}
