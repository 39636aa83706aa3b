namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// What the app does after an action completes.
    /// </summary>
    public enum MobileNavigationActionType
    {
        /// <summary>
        /// Nothing happens.
        /// </summary>
        None = 0,

        /// <summary>
        /// One or more pages are popped off the navigation stack.
        /// </summary>
        Pop = 1,

        /// <summary>
        /// A page is pushed onto the navigation stack.
        /// </summary>
        Push = 2,

        /// <summary>
        /// The current page is replaced with a page.
        /// </summary>
        Replace = 3,

        /// <summary>
        /// A page is shown as a new root.
        /// </summary>
        Show = 4,

        /// <summary>
        /// The closest cover sheet is dismissed.
        /// </summary>
        DismissCoverSheet = 5
    }
}
