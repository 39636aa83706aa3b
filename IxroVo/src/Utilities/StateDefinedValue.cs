using IxroVo.Models;

using System;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Represents a local state.
    /// </summary>
    public class StateDefinedValue
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the abbreviation.
        /// </summary>
        /// <value>
        /// The abbreviation.
        /// </value>
        public string Abbreviation { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StateDefinedValue"/> class.
        /// </summary>
        /// <param name="definedValue">The defined value.</param>
        public StateDefinedValue( LocalDefinedValue definedValue )
        {
            // The defined value's Value holds the abbreviation and its Description holds the full
            // name.
            Guid = definedValue.Guid;
            Abbreviation = definedValue.Value;
            Name = definedValue.Description;
        }
    }
}
