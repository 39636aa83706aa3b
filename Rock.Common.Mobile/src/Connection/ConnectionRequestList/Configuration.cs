/*
 * Block settings for the connection request list; it declares no members.
 */
namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList
{
    public class Configuration
    {
    }
}
