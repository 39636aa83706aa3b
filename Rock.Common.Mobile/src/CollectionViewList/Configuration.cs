using System;

namespace Rock.Common.Mobile.Blocks.CollectionViewList
{
    /// <summary>
    /// The settings of the collection view list block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The page shown when an item is tapped.
        /// </summary>
        public Guid? ItemSelectedPage { get; set; }

        /// <summary>
        /// The key of the item value passed to that page.
        /// </summary>
        public string ItemSelectedKey { get; set; }

        /// <summary>
        /// The page parameter the value is passed in.
        /// </summary>
        public string ItemSelectedParameter { get; set; }
    }
}
