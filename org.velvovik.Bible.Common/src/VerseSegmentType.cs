namespace org.velvovik.Bible.Common
{
    /// <summary>
    /// An enumeration of what verse segments can be included in a verse.
    /// </summary>
    public enum VerseSegmentType
    {
        /// <summary>
        /// A normal text block with one or more formatting types.
        /// </summary>
        Text,
        /// <summary>
        /// A heading.
        /// </summary>
        Heading,
        /// <summary>
        /// A subheading.
        /// </summary>
        Subheading,
        /// <summary>
        /// A new paragraph.
        /// </summary>
        Paragraph,
        /// <summary>
        /// Beginning of a poetry block.
        /// </summary>
        BeginBlock,
        /// <summary>
        /// End of a poetry block.
        /// </summary>
        EndBlock,
        /// <summary>
        /// The beginning of a new line (mostly for poetry formatting).
        /// </summary>
        BeginLine
    }
}
