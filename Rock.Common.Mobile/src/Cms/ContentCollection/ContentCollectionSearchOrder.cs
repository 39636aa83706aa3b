namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// The order content collection search results are listed in.
    /// </summary>
    public enum ContentCollectionSearchOrder
    {
        /// <summary>
        /// The best matches first.
        /// </summary>
        Relevance = 0,

        /// <summary>
        /// The newest items first.
        /// </summary>
        Newest = 1,

        /// <summary>
        /// By title, A to Z.
        /// </summary>
        Alphabetical = 2,

        /// <summary>
        /// The items trending now first.
        /// </summary>
        Trending = 3
    }
}
