using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// Content collection results, per source.
    /// </summary>
    public class SearchResponseBag
    {
        /// <summary>
        /// The results of each source.
        /// </summary>
        public List<SearchResultSourceBag> ResultSources { get; set; }
    }
}
