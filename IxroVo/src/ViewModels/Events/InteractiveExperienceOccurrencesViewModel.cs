using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Events.InteractiveExperienceOccurrences;

namespace IxroVo.ViewModels.Events
{
    /// <summary>
    /// The view model of the interactive experience occurrences block.
    /// </summary>
    public class InteractiveExperienceOccurrencesViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the commands the block's XAML can bind to.
        /// </summary>
        public InnerViewModel InteractiveExperienceOccurrences { get; set; }

        /// <summary>
        /// The commands of the interactive experience occurrences block.
        /// </summary>
        public class InnerViewModel
        {
            /// <summary>
            /// Gets or sets the command that shows the login page.
            /// </summary>
            public ICommand Login { get; set; }

            /// <summary>
            /// Gets or sets the command that asks for the location of the device.
            /// </summary>
            public ICommand ProvideLocation { get; set; }
        }
    }
}
