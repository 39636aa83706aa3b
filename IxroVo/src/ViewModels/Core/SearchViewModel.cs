using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Core.Search;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// The view model of the search block.
    /// </summary>
    public class SearchViewModel : BlockViewModel<Configuration>
    {
        /// <summary>
        /// Gets or sets the command that shows the detail of a result.
        /// </summary>
        public ICommand ShowDetail { get; set; }

        /// <summary>
        /// Gets or sets the command that deletes the search history.
        /// </summary>
        public ICommand DeleteFromSearchHistory { get; set; }

        /// <summary>
        /// Gets or sets the command that adds a result to the search history.
        /// </summary>
        public ICommand AppendSearchHistory { get; set; }
    }
}
