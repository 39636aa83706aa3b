using System;

namespace IxroVo.Lava
{
    /// <summary>
    /// Marks a class as safe for Lava to have access to its properties.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class )]
    public class LavaSafeAttribute : Attribute
    {
        /// <summary>
        /// Gets a value indicating whether all properties in the class will be
        /// included. If false then only the properties marked with the
        /// LavaInclude attribute will be included.
        /// </summary>
        /// <value>
        /// <c>true</c> if all properties should be included; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeAllProperties { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LavaSafeAttribute"/> class.
        /// </summary>
        /// <param name="includeAllProperties">If set to <c>true</c> then all properties should be included.</param>
        public LavaSafeAttribute( bool includeAllProperties = true )
        {
            // Defaults to true, so a bare [LavaSafe] exposes every property that is not marked
            // LavaIgnore.
            IncludeAllProperties = includeAllProperties;
        }
    }
}
