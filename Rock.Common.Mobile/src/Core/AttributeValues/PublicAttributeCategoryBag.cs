using System;

namespace Rock.Common.Mobile.Blocks.Core.AttributeValues
{
    /// <summary>
    /// Defines a category for the attribute values block, stores the information
    /// about that single category.
    /// </summary>
    public class PublicAttributeCategoryBag
    {
        /// <summary>
        /// The unique identifier of the attribute category.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name of the attribute category.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The normalized sort order of this category.
        /// </summary>
        public int Order { get; set; }
    }
}
