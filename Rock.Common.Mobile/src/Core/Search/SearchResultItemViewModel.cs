using System;

namespace Rock.Common.Mobile.Blocks.Core.Search
{
    /// <summary>
    /// One search result.
    /// </summary>
    public class SearchResultItemViewModel
    {
        /// <summary>
        /// The unique identifier of the item found.
        /// </summary>
        public Guid? Guid { get; set; }

        /// <summary>
        /// The page parameter the item's Guid is passed in to the detail page.
        /// </summary>
        public string DetailKey { get; set; }

        /// <summary>
        /// The XAML that shows the result.
        /// </summary>
        public string Content { get; set; }
    }
}
