/*
 * Request for the available connection types, sent with the requester's identifier as a string.
 */
namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetConnectionTypesRequestBag
    {
        public string RequesterId { get; set; }
    }
}
