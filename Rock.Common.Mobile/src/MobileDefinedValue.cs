using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A defined value as the server sends it to the app.
    /// </summary>
    public class MobileDefinedValue
    {
        /// <summary>
        /// The unique identifier of the defined value.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The unique identifier of the defined type it belongs to.
        /// </summary>
        public Guid DefinedTypeGuid { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The attribute values, by attribute key.
        /// </summary>
        public Dictionary<string, MobileAttributeValue> Attributes { get; set; }
    }
}
