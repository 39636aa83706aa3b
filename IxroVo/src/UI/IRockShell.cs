using IxroVo.Cms;
using IxroVo.Enums;

namespace IxroVo.UI
{
    /// <summary>
    /// The outer page of the application that holds the navigation of the pages.
    /// </summary>
    public interface IRockShell
    {
        /// <summary>
        /// Shows the page as the root of the application.
        /// </summary>
        /// <param name="rootPageGuid">The page to show.</param>
        /// <param name="queryStringParameters">The query string parameters of the page.</param>
        /// <param name="waitForReady">If <c>true</c> the task ends when the page is ready.</param>
        Task SetRootPageAsync( Guid rootPageGuid, Dictionary<string, string> queryStringParameters = null, bool waitForReady = false );

        /// <summary>
        /// Sets up the title bar and toolbar of a page before it is shown.
        /// </summary>
        /// <param name="rockPage">The page.</param>
        /// <param name="hasBack">If <c>true</c> the page has a back button.</param>
        /// <param name="setupToolbar">If <c>true</c> the toolbar is set up.</param>
        void PreparePage( RockPage rockPage, bool hasBack, bool setupToolbar );

        /// <summary>
        /// Navigates from the current page to another page.
        /// </summary>
        /// <param name="currentPage">The page navigated from.</param>
        /// <param name="pageGuid">The page to show.</param>
        /// <param name="mode">How the page is shown.</param>
        /// <param name="queryStringParameters">The query string parameters of the page.</param>
        /// <param name="waitForReady">If <c>true</c> the task ends when the page is ready.</param>
        Task NavigateToPageAsync( Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParameters, bool waitForReady );

        /// <summary>
        /// Goes back to the home page.
        /// </summary>
        /// <param name="currentPage">The page navigated from.</param>
        void NavigateToHomepage( Page currentPage );

        /// <summary>
        /// Removes pages from the navigation stack.
        /// </summary>
        /// <param name="currentPage">The page navigated from.</param>
        /// <param name="count">The number of pages to remove.</param>
        /// <param name="reloadPreviousPage">If <c>true</c> the page shown afterwards is reloaded.</param>
        Task PopPageAsync( Page currentPage, int count, bool reloadPreviousPage );

        /// <summary>
        /// Brings a page that is already shown to the front.
        /// </summary>
        /// <param name="page">The page.</param>
        Task BringPageToFrontAsync( Page page );

        /// <summary>
        /// Gets the pages that are currently shown or on a navigation stack.
        /// </summary>
        /// <returns>The pages.</returns>
        IEnumerable<Page> GetDisplayedPages();

        /// <summary>
        /// Gets the page currently on top.
        /// </summary>
        /// <returns>The page.</returns>
        Page GetCurrentPage();

        /// <summary>
        /// Gets the home page of the navigation stack that holds a page.
        /// </summary>
        /// <param name="currentPage">The page.</param>
        /// <returns>The unique identifier of the home page.</returns>
        Guid GetHomepageGuidFromPage( Page currentPage );
    }
}
