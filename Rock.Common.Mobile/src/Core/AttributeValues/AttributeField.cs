using System.Collections.Generic;
using Rock.Common.Mobile.Blocks.Core.Notes;

namespace Rock.Common.Mobile.Blocks.Core.AttributeValues
{
    /// <summary>
    /// Defines an attribute value along with the categories that attribute
    /// is currently assigned to.
    /// </summary>
    public class AttributeField : MobileField
    {
        /// <summary>
        /// A flag that indicates if the current logged in person can edit
        /// this attribute with their security rights.
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// Gets the categories that this attribute should appear
        /// as part of. If this list is empty then this attribute should appear
        /// on its own, not in a category.
        /// </summary>
        public List<PublicAttributeCategoryBag> AttributeCategories { get; set; }

        /// <summary>
        /// Gets or sets the formatted value of the attribute. This can be used
        /// when rendering the attribute value in something that won't support
        /// editing the attribute values.
        /// </summary>
        public string FormattedValue { get; set; }
    }
}
