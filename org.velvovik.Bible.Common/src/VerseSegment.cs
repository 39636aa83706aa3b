using System;
using System.Collections.Generic;

namespace org.velvovik.Bible.Common
{
    /// <summary>
    /// Represents a single paragraph of the verse.
    /// </summary>
    public class VerseSegment
    {
        /// <summary>
        /// The type of segment (paragraph, text, etc.).
        /// </summary>
        public VerseSegmentType Type { get; set; }
        /// <summary>
        /// The text that should be included in this segment.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Metadata for this segment.
        /// </summary>
        public Dictionary<string, string> Meta { get; set; }
    }
}
