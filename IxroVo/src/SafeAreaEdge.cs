namespace IxroVo
{
    /// <summary>
    /// The edges of a view that are padded by the safe area of the screen.
    /// </summary>
    [Flags]
    public enum SafeAreaEdge
    {
        /// <summary>No edge.</summary>
        None = 0,

        /// <summary>The left edge.</summary>
        Left = 1,

        /// <summary>The top edge.</summary>
        Top = 2,

        /// <summary>The right edge.</summary>
        Right = 4,

        /// <summary>The bottom edge.</summary>
        Bottom = 8,

        /// <summary>Every edge.</summary>
        All = Left | Top | Right | Bottom
    }
}
