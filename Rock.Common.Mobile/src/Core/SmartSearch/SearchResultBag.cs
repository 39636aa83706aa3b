using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// What every search result has.
    /// </summary>
    public class SearchResultBag
    {
        /// <summary>
        /// The unique identifier of the item found.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The page parameter the item's Guid is passed in to the detail page.
        /// </summary>
        public string DetailKey { get; set; }

        /// <summary>
        /// The data views the item matches.
        /// </summary>
        public List<Guid> MatchingDataViews { get; set; }
    }
}
