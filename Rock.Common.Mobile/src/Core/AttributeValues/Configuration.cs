/*
 * Block settings for attribute values; it declares no members.
 */
namespace Rock.Common.Mobile.Blocks.Core.AttributeValues
{
    public class Configuration
    {
    }
}
