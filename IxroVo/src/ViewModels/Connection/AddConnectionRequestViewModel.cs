using Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest;

namespace IxroVo.ViewModels.Connection
{
    /// <summary>
    /// The view model of the add connection request block.
    /// </summary>
    public class AddConnectionRequestViewModel : BlockViewModel<Configuration>
    {
    }
}
