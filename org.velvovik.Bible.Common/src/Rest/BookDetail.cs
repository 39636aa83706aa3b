using System.Collections.Generic;

namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// Describes one book as returned by the reading service, including the abbreviations that may
    /// name it in references.
    /// </summary>
    public class BookDetail
    {
        /// <summary>
        /// The book number.
        /// </summary>
        public int BookNumber { get; set; }
        /// <summary>
        /// The official name of the book.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// A collection of valid abbreviations used to reference this book.
        /// </summary>
        public ICollection<string> Abbreviations { get; set; }
        /// <summary>
        /// The number of chapters in the book.
        /// </summary>
        public int ChapterCount { get; set; }
    }
}
