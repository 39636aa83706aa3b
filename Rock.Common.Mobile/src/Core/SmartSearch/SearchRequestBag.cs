using System;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// Asks the server for a page of search results.
    /// </summary>
    public class SearchRequestBag
    {
        /// <summary>
        /// The kind of search.
        /// </summary>
        public Guid SearchComponentGuid { get; set; }

        /// <summary>
        /// The text searched for.
        /// </summary>
        public string SearchTerm { get; set; }

        /// <summary>
        /// How many results to skip.
        /// </summary>
        public int Offset { get; set; }
    }
}
