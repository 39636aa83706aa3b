/*
 * Block settings for the connection type list; it declares no members.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionTypeList
{
    public class Configuration
    {
    }
}
