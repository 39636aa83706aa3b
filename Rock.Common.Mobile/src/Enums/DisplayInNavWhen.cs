namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// When a page is listed in the navigation.
    /// </summary>
    public enum DisplayInNavWhen
    {
        /// <summary>
        /// Always listed.
        /// </summary>
        Always = 0,

        /// <summary>
        /// Listed when the current person may view the page.
        /// </summary>
        WhenAllowed = 1,

        /// <summary>
        /// Never listed.
        /// </summary>
        Never = 2
    }
}
