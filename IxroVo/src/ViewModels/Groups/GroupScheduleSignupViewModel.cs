using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup;

namespace IxroVo.ViewModels.Groups
{
    /// <summary>
    /// The view model of the group schedule sign-up block.
    /// </summary>
    public class GroupScheduleSignupViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the commands the block's XAML can bind to.
        /// </summary>
        public ScheduleSignupViewModel ScheduleSignup { get; set; }
    }

    /// <summary>
    /// The commands of the group schedule sign-up block.
    /// </summary>
    public class ScheduleSignupViewModel
    {
        /// <summary>
        /// Gets or sets the command that shows the sign-up page.
        /// </summary>
        public ICommand PushToSignupPage { get; set; }
    }

    /// <summary>
    /// An item of the sign-up list: a group, a location or a header.
    /// </summary>
    public interface IScheduleSignUpItem
    {
    }
}
