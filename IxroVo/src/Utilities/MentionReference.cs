namespace IxroVo.Utilities
{
    /// <summary>
    /// A lookup for a single instance of an Entity mention within a Span
    /// </summary>
    public class MentionReference
    {
        /// <summary>
        /// Gets or sets the location (index) within the string the mention starts (typically 0)
        /// </summary>
        public int Location { get; set; }
        /// <summary>
        /// Gets or sets the length of the mention.
        /// </summary>
        public int Length { get; set; }
        /// <summary>
        /// Gets or sets the name of the entity
        /// </summary>
        /// <value>
        /// The display name of the matched entity.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier of the matched entity.
        /// </value>
        public string Identifier { get; set; }
    }
}
