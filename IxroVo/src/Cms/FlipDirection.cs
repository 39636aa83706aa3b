namespace IxroVo.Cms
{
    /// <summary>
    /// The axis an image is flipped on.
    /// </summary>
    public enum FlipDirection
    {
        /// <summary>Left to right.</summary>
        Horizontal = 0,

        /// <summary>Top to bottom.</summary>
        Vertical = 1,

        /// <summary>Both axes.</summary>
        Both = 2
    }
}
