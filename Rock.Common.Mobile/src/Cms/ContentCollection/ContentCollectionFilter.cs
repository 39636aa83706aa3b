using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Cms.ContentCollection
{
    /// <summary>
    /// A filter that narrows content collection results, such as by topic.
    /// </summary>
    public class ContentCollectionFilter
    {
        /// <summary>
        /// The label of the filter, also the key its value is sent under.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// XAML shown above the filter.
        /// </summary>
        public string HeaderMarkup { get; set; }

        /// <summary>
        /// Whether several items can be picked.
        /// </summary>
        public bool IsMultipleSelection { get; set; }

        /// <summary>
        /// The items that can be picked.
        /// </summary>
        public List<ListItemViewModel> Items { get; set; }
    }
}
