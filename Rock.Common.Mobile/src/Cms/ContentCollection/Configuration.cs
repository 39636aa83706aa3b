using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// The settings of the content collection view block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The sources the collection searches.
        /// </summary>
        public List<MobileContentSource> CollectionSources { get; set; }

        /// <summary>
        /// Whether a search field is shown.
        /// </summary>
        public bool ShowFullTextSearch { get; set; }

        /// <summary>
        /// Whether the sort order can be changed.
        /// </summary>
        public bool ShowSort { get; set; }

        /// <summary>
        /// Whether filters can be set.
        /// </summary>
        public bool ShowFilters { get; set; }

        /// <summary>
        /// The names of the sort orders offered, from ContentCollectionSearchOrder.
        /// </summary>
        public List<string> EnabledSortOrders { get; set; }

        /// <summary>
        /// The name shown for the Trending sort order.
        /// </summary>
        public string TrendingTerm { get; set; }

        /// <summary>
        /// The filters offered.
        /// </summary>
        public List<ContentCollectionFilter> Filters { get; set; }

        /// <summary>
        /// Whether a search runs when the block is shown.
        /// </summary>
        public bool SearchOnLoad { get; set; }

        /// <summary>
        /// Whether results are shown in a group per source.
        /// </summary>
        public bool GroupResultsBySource { get; set; }

        /// <summary>
        /// The XAML of the header of each group.
        /// </summary>
        public string GroupHeaderTemplate { get; set; }

        /// <summary>
        /// The XAML shown before anything is searched.
        /// </summary>
        public string PreSearchTemplate { get; set; }
    }
}
