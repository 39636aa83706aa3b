namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// The format of the label.
    /// </summary>
    public enum LabelFormat
    {
        /// <summary>
        /// The UI Designed/Rendered Label Format.
        /// </summary>
        Designed = 0,

        /// <summary>
        /// The ZPL label format.
        /// </summary>
        Zpl = 1
    }
}
