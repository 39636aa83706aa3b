using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Core.SmartSearch
{
    /// <summary>
    /// The people and groups found, with the icons of the data views they match.
    /// </summary>
    public class SearchResultsBag
    {
        /// <summary>
        /// The people found.
        /// </summary>
        public List<PersonSearchItemResultBag> PersonResults { get; set; }

        /// <summary>
        /// The groups found.
        /// </summary>
        public List<GroupSearchItemResultBag> GroupResults { get; set; }

        /// <summary>
        /// The icons of the data views results may match.
        /// </summary>
        public List<DataViewIconBag> DataViewIcons { get; set; }
    }
}
