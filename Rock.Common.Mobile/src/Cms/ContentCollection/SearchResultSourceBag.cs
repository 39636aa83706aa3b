using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// The results from one source.
    /// </summary>
    public class SearchResultSourceBag
    {
        /// <summary>
        /// The source.
        /// </summary>
        public Guid SourceGuid { get; set; }

        /// <summary>
        /// The XAML each result of the source is shown with.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// The XAML of each result.
        /// </summary>
        public List<string> Results { get; set; }

        /// <summary>
        /// Whether the source has more results.
        /// </summary>
        public bool HasMore { get; set; }
    }
}
