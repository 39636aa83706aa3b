namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// Gives a chapter's number and verse count without the verse list.
    /// </summary>
    public class ChapterSummary
    {
        /// <summary>
        /// The chapter number within the book.
        /// </summary>
        public int ChapterNumber { get; set; }
        /// <summary>
        /// The number of verses in this chapter.
        /// </summary>
        public int VerseCount { get; set; }
    }
}
