namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The kind of shell the application shows its pages in.
    /// </summary>
    public enum ShellType
    {
        /// <summary>
        /// A single page with no navigation chrome.
        /// </summary>
        Blank = 0,

        /// <summary>
        /// Pages reached from a flyout menu.
        /// </summary>
        Flyout = 1,

        /// <summary>
        /// Pages reached from tabs.
        /// </summary>
        Tabbed = 2
    }
}
