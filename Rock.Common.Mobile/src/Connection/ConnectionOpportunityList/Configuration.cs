/*
 * Block settings for the connection opportunity list; it declares no members.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionOpportunityList
{
    public class Configuration
    {
    }
}
