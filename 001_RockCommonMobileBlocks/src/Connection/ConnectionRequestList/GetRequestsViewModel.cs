namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class GetRequestsViewModel
    {
    }
}
