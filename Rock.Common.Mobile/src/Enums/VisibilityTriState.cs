namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// Whether a form field is hidden, shown or required.
    /// </summary>
    public enum VisibilityTriState
    {
        /// <summary>
        /// The field is not shown.
        /// </summary>
        Hidden = 0,

        /// <summary>
        /// The field is shown and may be left empty.
        /// </summary>
        Optional = 1,

        /// <summary>
        /// The field is shown and must be filled in.
        /// </summary>
        Required = 2,

        /// <summary>
        /// The name the workflow person entry uses for a field that is shown and must be filled in.
        /// </summary>
        Show = Required
    }
}
