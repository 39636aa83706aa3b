namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Specifies the format the text is presented in.
    /// </summary>
    public enum TextCollectionFormat
    {
        /// <summary>
        /// Displays only the first item.
        /// </summary>
        FirstItemOnly = 0,

        /// <summary>
        /// Displays all items, separated by commas.
        /// </summary>
        CommaDelimited = 1,

        /// <summary>
        /// Displays each item on a unique line.
        /// </summary>
        OnePerLine = 2,

        /// <summary>
        /// Displays all items in two columns.
        /// </summary>
        TwoColumn = 3
    }
}
