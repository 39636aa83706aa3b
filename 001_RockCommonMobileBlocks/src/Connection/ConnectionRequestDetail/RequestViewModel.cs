namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class RequestViewModel
    {
    }
}
