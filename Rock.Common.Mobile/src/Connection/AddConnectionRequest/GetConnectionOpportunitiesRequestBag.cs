/*
 * Request for the opportunities of one connection type, with the type and requester identifiers
 * sent as strings.
 */
namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionOpportunitiesRequestBag
    {
        public string ConnectionTypeId { get; set; }

        public string RequesterId { get; set; }
    }
}
