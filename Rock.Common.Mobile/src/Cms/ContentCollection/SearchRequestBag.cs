using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// Asks the server for content collection results.
    /// </summary>
    public class SearchRequestBag
    {
        /// <summary>
        /// The text searched for.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The order of the results.
        /// </summary>
        public ContentCollectionSearchOrder Order { get; set; }

        /// <summary>
        /// The values of the filters set, by filter label; several values are joined with commas.
        /// </summary>
        public Dictionary<string, string> Filters { get; set; }

        /// <summary>
        /// How many results to skip.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Only results from this source.
        /// </summary>
        public Guid? SourceGuid { get; set; }
    }
}
