/*
 * Reply carrying a single template string for an opportunity.
 */
namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class GetOpportunityTemplateResponseBag
    {
        public string Template { get; set; }
    }
}
