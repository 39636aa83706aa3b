namespace IxroVo.Utilities
{
    /// <summary>
    /// Gives a class the unique identifier the server knows it by, e.g. a field type.
    /// </summary>
    [AttributeUsage( AttributeTargets.Class )]
    public sealed class GuidAttribute : Attribute
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidAttribute"/> class.
        /// </summary>
        /// <param name="guid">The unique identifier as text.</param>
        public GuidAttribute( string guid )
        {
            Guid = new Guid( guid );
        }
    }
}
