using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;

namespace IxroVo.ViewModels.Connection
{
    /// <summary>
    /// The view model of the connection request detail block.
    /// </summary>
    public class ConnectionRequestDetailViewModel : BlockViewModel<Configuration>
    {
    }
}
