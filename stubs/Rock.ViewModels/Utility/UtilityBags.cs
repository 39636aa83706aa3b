// Stands in for the maker's Rock.ViewModels library (not served here): the general list item bag.

namespace Rock.ViewModels.Utility
{
    /// <summary>
    /// An item of a list: its value and the text shown for it.
    /// </summary>
    public class ListItemBag
    {
        /// <summary>
        /// The value that identifies the item.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The text shown for the item.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// A bag together with the names of the properties in it that hold values to apply.
    /// </summary>
    /// <typeparam name="TBag">The type of the bag.</typeparam>
    public class ValidPropertiesBox<TBag>
    {
        /// <summary>
        /// The bag.
        /// </summary>
        public TBag Bag { get; set; }

        /// <summary>
        /// The (camel case) names of the properties of <see cref="Bag"/> to apply.
        /// </summary>
        public List<string> ValidProperties { get; set; }
    }
}
