using Rock.Common.Mobile.Blocks.Core.SmartSearch;

namespace IxroVo.ViewModels.Core
{
    /// <summary>
    /// The view model of the smart search block.
    /// </summary>
    public class SmartSearchViewModel : BlockViewModel<Configuration>
    {
    }
}
