namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// A page of search results.
    /// </summary>
    public class SearchResponseBag
    {
        /// <summary>
        /// The results.
        /// </summary>
        public SearchResultsBag Result { get; set; }

        /// <summary>
        /// Whether more results follow.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
