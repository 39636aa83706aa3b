using System.Collections.Generic;
using System.Linq;

namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// Pairs one requested reference string with the verses it expands to.
    /// </summary>
    public class ReadingReference
    {
        /// <summary>
        /// The reference from the original published reference.
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// A collection of verses that represent the reference.
        /// </summary>
        public ICollection<VerseDetail> Verses { get; set; }
    }
}
