/*
 * Reply to a save, holding the identifier of the saved request as a string.
 */
namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class SaveConnectionRequestResponseBag
    {
        public string Id { get; set; }
    }
}
