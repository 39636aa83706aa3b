using System.Collections.Generic;

namespace org.velvovik.Bible.Common.Rest
{
    public class Reading
    {
        /// <summary>
        /// The copyright information for the text.
        /// </summary>
        public string Copyright { get; set; }
        /// <summary>
        /// The references requested enumerated into individual verses. 
        /// </summary>
        public ICollection<ReadingReference> References { get; set; }
    }
}
