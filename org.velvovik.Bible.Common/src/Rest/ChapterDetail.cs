using System.Collections.Generic;

namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// Adds the individual verse numbers to the chapter summary counts.
    /// </summary>
    public class ChapterDetail : ChapterSummary
    {
        /// <summary>
        /// The verse number for each verse in the chapter.
        /// </summary>
        public ICollection<int> VerseNumbers { get; set; }
    }
}
