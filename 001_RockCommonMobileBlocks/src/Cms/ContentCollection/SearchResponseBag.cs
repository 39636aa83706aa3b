namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class SearchResponseBag
    {
    }
}
