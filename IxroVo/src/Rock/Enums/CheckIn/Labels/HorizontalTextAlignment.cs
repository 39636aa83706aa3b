namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Specifies the horizontal alignment of the text.
    /// </summary>
    public enum HorizontalTextAlignment
    {
        /// <summary>
        /// The left text alignment.
        /// </summary>
        Left = 0,

        /// <summary>
        /// The center text alignment.
        /// </summary>
        Center = 1,

        /// <summary>
        /// The right text alignment.
        /// </summary>
        Right = 2
    }
}
