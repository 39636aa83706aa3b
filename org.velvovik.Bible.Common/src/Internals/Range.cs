using System;

namespace org.velvovik.Bible.Common.Internals
{
    /// <remarks>
    /// Pair of two indexes specifying closed range; Start..End.
    /// </remarks>
    /// <remarks>
    /// This is a C# 8 compatibility shim.
    /// </remarks>
    struct Range
    {
        /// <summary>
        /// Start and End are both inclusive in this library, as enumeration and overlap checks
        /// show.
        /// </summary>
        public Index Start { get; }

        public Index End { get; }

        /// <summary>
        /// Start and End are not reordered, so a range can have Start greater than End.
        /// </summary>
        public Range(Index start, Index end)
        {
            Start = start;
            End = end;
        }
    }
}
