/*
 * Filter for the opportunity list, with a single flag for showing only my connections that
 * defaults to false.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionOpportunityList
{
    public class GetConnectionOpportunitiesFilterViewModel
    {
        public bool OnlyMyConnections { get; set; }
    }
}
