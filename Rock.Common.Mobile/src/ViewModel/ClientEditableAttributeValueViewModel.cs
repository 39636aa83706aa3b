using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// An attribute and its value, with what a client needs to show an editor for it.
    /// </summary>
    public class ClientEditableAttributeValueViewModel
    {
        /// <summary>
        /// The unique identifier of the attribute.
        /// </summary>
        public Guid AttributeGuid { get; set; }

        /// <summary>
        /// The unique identifier of the attribute's field type.
        /// </summary>
        public Guid FieldTypeGuid { get; set; }

        /// <summary>
        /// The key of the attribute.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The name of the attribute.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value in the form the field type edits.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The value as text for display.
        /// </summary>
        public string TextValue { get; set; }

        /// <summary>
        /// Whether a value must be entered.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// The configuration of the field type.
        /// </summary>
        public Dictionary<string, string> ConfigurationValues { get; set; }
    }
}
