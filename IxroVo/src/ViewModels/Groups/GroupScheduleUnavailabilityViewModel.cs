using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Groups.GroupScheduleUnavailability;

namespace IxroVo.ViewModels.Groups
{
    /// <summary>
    /// The view model of the group schedule unavailability block.
    /// </summary>
    public class GroupScheduleUnavailabilityViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the commands the block's XAML can bind to.
        /// </summary>
        public ScheduleUnavailabilityViewModel ScheduleUnavailability { get; set; }
    }

    /// <summary>
    /// The commands of the group schedule unavailability block.
    /// </summary>
    public class ScheduleUnavailabilityViewModel
    {
        /// <summary>
        /// Gets or sets the command that shows the sheet to add an unavailability.
        /// </summary>
        public ICommand PushScheduleUnavailabilityModal { get; set; }

        /// <summary>
        /// Gets or sets the command that deletes an unavailability.
        /// </summary>
        public ICommand DeleteScheduledUnavailability { get; set; }
    }
}
