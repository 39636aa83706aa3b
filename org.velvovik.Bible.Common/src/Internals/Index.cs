/*
 * Stores a position and a flag saying whether it counts from the end of a sequence.
 */
using System;

namespace org.velvovik.Bible.Common.Internals
{
    /// <remarks>
    /// This is a C# 8 compatibility shim
    /// </remarks>
    struct Index
    {
        public int Value { get; }

        public bool IsFromEnd { get; }

        public Index(int value, bool fromEnd)
        {
            Value = value;
            IsFromEnd = fromEnd;
        }

        /// <summary>
        /// An int such as 5 converts to Value 5, counted from the start.
        /// </summary>
        public static implicit operator Index(int value) => new Index( value, false );
    }
}
