using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.Search
{
    /// <summary>
    /// A page of search results.
    /// </summary>
    public class SearchResultViewModel
    {
        /// <summary>
        /// The results.
        /// </summary>
        public List<SearchResultItemViewModel> Results { get; set; }

        /// <summary>
        /// Whether more results follow.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
