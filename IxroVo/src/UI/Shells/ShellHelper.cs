using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.Cms;

namespace IxroVo.UI.Shells
{
    /// <summary>
    /// Helper methods to assist shells in their operation.
    /// </summary>
    internal static class ShellHelper
    {
        #region Methods

        /// <summary>
        /// Reloads the home page asynchronous. Code to handle home pages should
        /// call this method instead of calling <see cref="RockPage.PageContent.ReloadPage"/>
        /// directly. This is because multiple calls to page reload on the group/service
        /// list adaptive view switching will not keep up with the changes. So we replace
        /// the page entirely to prevent this.
        /// </summary>
        /// <param name="shell">The shell to use to prepare the page.</param>
        /// <param name="navigationPage">The page that holds all current pages.</param>
        /// <param name="homePageGuid">The home page unique identifier.</param>
        /// <param name="queryStringParameters">The query string parameters.</param>
        /// <param name="waitForReady">if set to <c>true</c> [wait for ready].</param>
        /// <returns>A task that indicates when the operation has completed.</returns>
        public static async Task ReloadHomePageAsync( IRockShell shell, NavigationPage navigationPage, Guid homePageGuid, Dictionary<string, string> queryStringParameters, bool waitForReady )
        {
            // Send user to home page of the app.
            var firstPage = ( RockPage ) navigationPage.Navigation.NavigationStack[0];

            // The stack must start with a RockPage. If that page is not the homepage, a fresh home
            // page is inserted beneath it, so the homepage becomes the root rather than being
            // pushed.
            if ( firstPage.PageContent.PageGuid != homePageGuid )
            {
                // Create the page and drop it into the Tab page.
                var rockPage = new RockPage
                {
                    PageContent = new RockPageView
                    {
                        // Calculate the homepage Guid.
                        PageGuid = homePageGuid
                    }
                };

                shell.PreparePage( rockPage, false, true );

                navigationPage.Navigation.InsertPageBefore( rockPage, firstPage );

                firstPage = rockPage;
            }

            // The parameters are assigned even when null, replacing whatever the home page had
            // before.
            firstPage.PageContent.QueryStringParams = queryStringParameters;

            // The reload starts here either way. Without waitForReady it keeps running while the
            // stack is popped.
            var pageTask = firstPage.PageContent.ReloadPage();

            // If requested, wait until PageReady is complete.
            if ( waitForReady )
            {
                await pageTask;
            }

            // The pages above the root are captured before the pop, because afterwards the stack
            // no longer lists them.
            var removedPages = navigationPage.Navigation.NavigationStack.Skip( 1 ).ToList();
            await navigationPage.PopToRootAsync( false );

            foreach ( var page in removedPages )
            {
                // Title views are cleared on the popped pages so they let go of their toolbar
                // views.
                NavigationPage.SetTitleView( page, null );
            }
        }

        /// <summary>
        /// Pops the navigation stack until the specified page is at the top.
        /// </summary>
        /// <param name="navigationPage">The navigation page.</param>
        /// <param name="page">The page to show as the top page.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        /// <returns>A task that represents when the operation has completed.</returns>
        public static async Task PopToPageAsync( NavigationPage navigationPage, Page page, bool animated )
        {
            var pageIndex = -1;

            for ( var i = 0; i < navigationPage.Navigation.NavigationStack.Count; i++ )
            {
                if ( navigationPage.Navigation.NavigationStack[i] == page )
                {
                    pageIndex = i;
                    break;
                }
            }

            if ( pageIndex == -1 )
            {
                return;
            }

            // Nothing is done if the page is already on top.
            if ( pageIndex + 1 == navigationPage.Navigation.NavigationStack.Count )
            {
                return;
            }

            // Pages between the target and the top are removed without animation, leaving exactly
            // one above the target. For example, with five pages and the target at index 1, pages
            // 4 and 3 are removed, then page 2 is popped.
            while ( pageIndex + 2 < navigationPage.Navigation.NavigationStack.Count )
            {
                var removePage = navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1];
                navigationPage.Navigation.RemovePage( removePage );
            }

            // Only this final pop can animate, so the user sees a single transition back to the
            // target.
            await navigationPage.Navigation.PopAsync( animated );
        }

        #endregion
    }
}
