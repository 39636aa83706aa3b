using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// An attribute value field a mobile form shows or sends back.
    /// </summary>
    public class MobileField
    {
        /// <summary>
        /// The unique identifier of the attribute.
        /// </summary>
        public Guid AttributeGuid { get; set; }

        /// <summary>
        /// The unique identifier of the field type, when the app knows it.
        /// </summary>
        public Guid? FieldTypeGuid { get; set; }

        /// <summary>
        /// The class name of the field type on the server, used when there is no field type Guid.
        /// </summary>
        public string RockFieldType { get; set; }

        /// <summary>
        /// The key of the attribute.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The title shown for the field.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The value of the field.
        /// </summary>
        public string Value { get; set; }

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
