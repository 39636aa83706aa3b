using System;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Specifies the GUID to use that matches the block type
    /// the native block supports.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage( AttributeTargets.Class, AllowMultiple = false, Inherited = true )]
    public class BlockTypeGuidAttribute : Attribute
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockTypeGuidAttribute"/> class.
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        public BlockTypeGuidAttribute( string guid )
        {
            // Throws FormatException at attribute construction if the string is not a valid GUID,
            // and ArgumentNullException if it is null.
            Guid = new Guid( guid );
        }
    }
}
