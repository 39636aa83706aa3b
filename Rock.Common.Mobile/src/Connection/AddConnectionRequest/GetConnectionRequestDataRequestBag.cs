/*
 * Request for the form data of one opportunity, for a given requester, with both identifiers as
 * strings.
 */
namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionRequestDataRequestBag
    {
        public string ConnectionOpportunityId { get; set; }

        public string RequesterId { get; set; }
    }
}
