namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// What a page in the application package is. Ordinary pages are Undefined.
    /// </summary>
    public enum MobilePageType
    {
        /// <summary>
        /// An ordinary page with blocks.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// A web page shown inside the app.
        /// </summary>
        Browser = 1,

        /// <summary>
        /// A web page opened in the device's browser.
        /// </summary>
        ExternalBrowser = 2,

        /// <summary>
        /// A navigation menu item that runs a link or action instead of showing a page.
        /// </summary>
        HyperlinkAction = 3,

        /// <summary>
        /// A navigation menu item that opens an action sheet.
        /// </summary>
        ActionSheet = 4
    }
}
