using System.Collections.Generic;

namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// One verse with its plain and formatted text plus its audio location; a verse that spans
    /// others sets SpanStartVerse and SpanEndVerse, and both are null otherwise.
    /// </summary>
    public class VerseDetail
    {
        /// <summary>
        /// The name of the book the verse belongs to.
        /// </summary>
        public string Book { get; set; }
        /// <summary>
        /// The chapter number of the verse.
        /// </summary>
        public int ChapterNumber { get; set; }
        /// <summary>
        /// The verse number within the chapter.
        /// </summary>
        public int VerseNumber { get; set; }
        /// <summary>
        /// If the verse can be combined with others, the start of that verse.
        /// </summary>
        public int? SpanStartVerse { get; set; }
        /// <summary>
        /// If the verse can be combined with others, the end of that verse.
        /// </summary>
        public int? SpanEndVerse { get; set; }
        /// <summary>
        /// The plain text without any formatting.
        /// </summary>
        public string PlainText { get; set; }
        /// <summary>
        /// A collection of VerseSegment objects that properly format the paragraphs, and superscript.
        /// </summary>
        public List<VerseSegment> FormattedText { get; set; }
        /// <summary>
        /// A URL for the verse audio file.
        /// </summary>
        public string AudioFile { get; set; }
        /// <summary>
        /// The start position of the verse in the audio file.
        /// </summary>
        public double AudioStart { get; set; }
        /// <summary>
        /// The end position of the verse in the audio file.
        /// </summary>
        public double AudioEnd { get; set; }
    }
}
