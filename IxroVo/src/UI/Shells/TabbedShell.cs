using System.ComponentModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Models;
using IxroVo.Enums;
using IxroVo.RestServices;
using IxroVo.ViewModels;
using IxroVo.UI.Behaviors;
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;

using static Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;
using ToolbarPlacement = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.ToolbarPlacement;

namespace IxroVo.UI.Shells;

/// <summary>
/// Tab shell whose children are always NavigationPage instances, each rooted at a RockPage; most
/// members cast on that assumption and throw if anything else is added.
/// </summary>
public class TabbedShell : TabbedPage, IRockShell
{
    /// <summary>
    /// Gets the view model.
    /// </summary>
    /// <value>
    /// The view model.
    /// </value>
    public IxroVo.ViewModels.ShellViewModel ViewModel { get; }


    /// <summary>
    /// Initializes a new instance of the <see cref="TabbedShell"/> class.
    /// </summary>
    public TabbedShell()
    {
        On<iOS>().SetUseSafeArea( false );

        ViewModel = new ShellViewModel( this );
        BindingContext = ViewModel;

        var settings = LocalSettingService.GetCurrentSettings();

        if ( DeviceInfo.Platform == DevicePlatform.Android )
        {
            if ( settings.TabsOnBottomOnAndroid )
            {
                global::Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement( this, ToolbarPlacement.Bottom );
            }
            else
            {
                global::Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage.SetToolbarPlacement( this, ToolbarPlacement.Top );
            }

            global::Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSwipePagingEnabled( this, false );
            global::Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage.SetIsSmoothScrollEnabled( this, false );
        }

        // Setup the style classes for our own CSS support.
        this.AddCssClass( "tab-bar" )
            .AddCssClass( "tabbed-shell" );

        this.UpdateDarkModeCss();
        this.UpdateDeviceTypeCss();

        // Only the first five menu items become tabs; any further items are ignored here.
        foreach ( var menuItem in ViewModel.MenuItems.Take( 5 ) )
        {
            var navItem = SetupTabForMenuItem( menuItem );

            navItem.AddCssClass( "navigation-bar" );

            // Add a platform behavior for Android to adjust the status bar color.
            navItem.Behaviors.Add( new AndroidStatusBarColorBehavior() );

            // Add the tab to display.
            Children.Add( navItem );
        }

        // This handler is never removed, so the shell stays reachable from AppState for as long as
        // AppState lives.
        AppState.Current.PropertyChanged += AppState_PropertyChanged;
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();

        var platformUtils = PlatformUtils.Current;

        // Subscribes when attached and unsubscribes when detached, so a shell removed from the
        // tree no longer receives dark mode updates.
        if ( Parent != null )
        {
            platformUtils.DarkModeChanged += PlatformUtils_DarkModeChanged;
        }
        else
        {
            platformUtils.DarkModeChanged -= PlatformUtils_DarkModeChanged;
        }
    }

    public async Task SetRootPageAsync( Guid rootPageGuid, Dictionary<string, string> queryStringParameters = null, bool waitForReady = false )
    {
        // An existing tab rooted at the requested page is reused; otherwise the page is pushed
        // onto the first tab.
        var rootNavPage = Children
            .Cast<NavigationPage>()
            .Where( a => ( ( RockPage ) a.RootPage ).PageContent.PageGuid == rootPageGuid )
            .FirstOrDefault();

        if ( rootNavPage != null )
        {
            var rootPage = ( RockPage ) rootNavPage.RootPage;

            // A null parameter set becomes an empty dictionary, so page content never sees null
            // query string parameters.
            rootPage.PageContent.QueryStringParams = queryStringParameters ?? new Dictionary<string, string>();

            // The reload is started either way, but it is only awaited when the caller asks
            // for it.
            var reloadContentTask = rootPage.PageContent.ReloadPage();

            if ( waitForReady )
            {
                await reloadContentTask;
            }

            CurrentPage = rootNavPage;
        }
        else
        {
            var localPage = LocalPageService.Get( rootPageGuid );

            if ( localPage == null )
            {
                return;
            }

            // A root page that is not a tab is hosted on the first tab's stack.
            var mainNavPage = Children.First();

            var rockPage = new RockPage
            {
                PageContent = new RockPageView
                {
                    PageGuid = localPage.Guid,
                    QueryStringParams = queryStringParameters ?? new Dictionary<string, string>()
                }
            };

            PreparePage( rockPage, false, true );

            rockPage.PageContent.WaitForReadyAsync();

            if ( waitForReady )
            {
                await rockPage.PageContent.ReloadPage();
            }

            await mainNavPage.Navigation.PushAsync( rockPage );

            // Trims the stack to the tab root plus the new page; for example, a stack of 4 drops
            // indices 1 and 2 and leaves 2 pages. The title view is cleared before removal.
            while ( mainNavPage.Navigation.NavigationStack.Count >= 3 )
            {
                NavigationPage.SetTitleView( mainNavPage.Navigation.NavigationStack[1], null );
                mainNavPage.Navigation.RemovePage( mainNavPage.Navigation.NavigationStack[1] );
            }

            CurrentPage = mainNavPage;
        }
    }

    private NavigationPage SetupTabForMenuItem( LocalPage menuItem )
    {
        var rockPage = new RockPage
        {
            PageContent = new RockPageView
            {
                PageGuid = menuItem.Guid
            }
        };

        PreparePage( rockPage, false, true );


        // A non-empty IconUrl must be an absolute URI, or the Uri constructor throws.
        var iconSource = menuItem.IconUrl.IsNotNullOrWhiteSpace()
            ? ImageSource.FromUri( new Uri( menuItem.IconUrl ) )
            : null;

        var tabbedNavPage = new NavigationPage( rockPage )
        {
            Title = menuItem.Title,
            IconImageSource = iconSource
        };

        tabbedNavPage.AddCssClass( "navigation-bar" );

        return tabbedNavPage;
    }

    /// <summary>
    /// Reloads the current tab.
    /// </summary>
    public void ReloadCurrentTab()
    {
        // Not awaited, so the tab can be switched or used before the reload finishes.
        ReloadTabAsync( Children.IndexOf( CurrentPage ), new Dictionary<string, string>(), false );
    }

    /// <summary>
    /// Reloads the specific tab.
    /// </summary>
    /// <param name="index">The index of the tab to reload.</param>
    /// <param name="queryStringParameters">The query string parameters to be passed along.</param>
    /// <returns></returns>
    private async Task ReloadTabAsync( int index, Dictionary<string, string> queryStringParameters, bool waitForReady )
    {
        // Assumes menu item index and tab index line up; an index past either list throws.
        var menuItem = ViewModel.MenuItems[index];
        var navigationPage = ( ( NavigationPage ) Children[index] );
        var rockPage = ( RockPage ) navigationPage.Navigation.NavigationStack[0];

        // Resets the root to the menu item's page, which undoes any earlier replace on the root.
        rockPage.PageContent.PageGuid = menuItem.Guid;

        rockPage.PageContent.QueryStringParams = queryStringParameters;

        if ( waitForReady )
        {
            await rockPage.PageContent.ReloadPage();
        }
        else
        {
            rockPage.PageContent.ReloadPage();
        }

        // For now we are pretending it's a push. In the future we maybe update the
        // ShellViewModel to only contain pages from main pages. Everything else is
        // then considered drill-in which would make it a "push". Where the tabs
        // could be considered "main" pages and then any menu item in the drawer
        // would be a push. Doing a push vs a pop makes a difference in the UI.
        await navigationPage.PopToRootAsync( true );
    }

    /// <summary>
    /// Prepares the page for display in a tab stack.
    /// </summary>
    /// <param name="rockPage">The rock page.</param>
    /// <param name="hasBack">if set to <c>true</c> [it has back control].</param>
    /// <param name="setupToolbar">if set to <c>true</c> [setup toolbar].</param>
    public void PreparePage( RockPage rockPage, bool hasBack, bool setupToolbar )
    {
        // localPage is not null-checked, so when setupToolbar is true an unknown page Guid throws
        // here.
        var localPage = LocalPageService.Get( rockPage.PageContent.PageGuid );

        if ( setupToolbar && !localPage.HideNavigationBar )
        {
            // Prevent the default back navigation on the toolbar.
            NavigationPage.SetHasBackButton( rockPage, false );

            string backIcon = null;
            Action backTapped = null;

            if ( hasBack )
            {
                // The back action asks the page whether it may unload first, so a page can veto
                // leaving.
                backTapped = async () =>
                {
                    if ( !await rockPage.CanUnloadAsync() )
                    {
                        return;
                    }

                    // Pops the selected tab's stack, not necessarily the stack this page sits on.
                    if ( CurrentPage is NavigationPage currentTabNavPage )
                    {
                        await currentTabNavPage.Navigation.PopAsync( true );
                    }
                };

                backIcon = "resource://IxroVo.Resources.Back.png";
            }

            // The last argument is true only for pages without back navigation.
            RockPage.SetTitleView( rockPage, backIcon, backTapped, !hasBack );
        }

        rockPage.Effects.Add( new Effects.AdminOverlayEffect
        {
            Command = ( Microsoft.Maui.Controls.Application.Current as App ).ShowAdminInterfaceCommand,
        } );

        if ( !hasBack )
        {
            NavigationPage.SetHasBackButton( rockPage, false );
        }

        rockPage.PageContent.PreparePageForShow();
    }

    /// <summary>
    /// Navigates to the specified page by presenting it.
    /// </summary>
    /// <param name="pageGuid">The page unique identifier.</param>
    /// <param name="mode">The navigation mode that determines how to process the request.</param>
    /// <returns>An asynchronous task.</returns>
    public async Task NavigateToPageAsync( Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParameters, bool waitForReady )
    {
        // Handle a "Show" by checking to see if it's one of our menu items.
        if ( mode == NavigateMode.Show )
        {
            // A Show for a page that is a menu item reloads that tab and selects it, instead of
            // stacking a new page.
            var menuItem = ViewModel.MenuItems.FirstOrDefault( a => a.Guid == pageGuid );

            if ( menuItem != null && ViewModel.MenuItems.IndexOf( menuItem ) < Children.Count )
            {
                await ReloadTabAsync( ViewModel.MenuItems.IndexOf( menuItem ), queryStringParameters, waitForReady );

                // Change to the proper position.
                CurrentPage = Children[ViewModel.MenuItems.IndexOf( menuItem )];

                return;
            }
        }

        // Find the parent NavigationPage that is rooted at us, because that means
        // we are in a tab.
        if ( currentPage == null )
        {
            return;
        }

        var parentNavPage = currentPage.ClosestAncestor<NavigationPage>();

        if ( parentNavPage == null )
        {
            return;
        }

        // Host the page in our navigation stack for this tab.
        var localPage = LocalPageService.Get( pageGuid );

        if ( localPage == null )
        {
            return;
        }

        // Create our host RockPage and add it to the tab's navigation stack.
        var rockPage = new RockPage
        {
            PageContent = new RockPageView
            {
                PageGuid = localPage.Guid,
                QueryStringParams = queryStringParameters ?? new Dictionary<string, string>()
            }
        };

        var isPush = mode == NavigateMode.Push;
        var hasBackButton = isPush;
        // Show and Push set up the custom title view; Replace skips the toolbar setup.
        var showNavBar = mode == NavigateMode.Show || isPush;

        // Push operations always have back.
        if ( mode == NavigateMode.Replace )
        {
            // A replace shows back only if a page will remain under the new one after the swap.
            hasBackButton = parentNavPage.Navigation.NavigationStack.Count > 1;
        }

        PreparePage( rockPage, hasBackButton, showNavBar );

        // Wait for the page to be ready
        if ( waitForReady )
        {
            await rockPage.PageContent.ReloadPage();
        }

        // Only a Push is animated; Show and Replace appear without a transition.
        await parentNavPage.PushAsync( rockPage, isPush );

        // If it's a replace then remove the existing.
        if ( mode == NavigateMode.Replace )
        {
            // Removes the page that sat directly under the newly pushed one, which is the page
            // being replaced. With a single-page stack the root stays in place.
            if ( parentNavPage.Navigation.NavigationStack.Count > 2 )
            {
                parentNavPage.Navigation.RemovePage( parentNavPage.Navigation.NavigationStack[parentNavPage.Navigation.NavigationStack.Count - 2] );
            }
        }
        else
        {
            // Remove any pages from our tab stack that have exceeded our max limit.
            while ( parentNavPage.Navigation.NavigationStack.Count >= ( mode == NavigateMode.Push ? 10 : 3 ) )
            {
                parentNavPage.Navigation.RemovePage( parentNavPage.Navigation.NavigationStack[1] );
            }
        }
    }

    /// <summary>
    /// Reloads the tab that holds the current page and switches to it.
    /// </summary>
    /// <param name="currentPage">The current page.</param>
    public void NavigateToHomepage( Page currentPage )
    {
        if ( currentPage == null )
        {
            return;
        }

        var currentTab = currentPage.ClosestAncestor<NavigationPage>();

        if ( currentTab != null )
        {
            // IndexOf returns -1 for a NavigationPage that is not one of the tabs; this falls back
            // to the first tab.
            var currentTabIndex = Math.Max( 0, Children.IndexOf( currentTab ) );

            // Change the menu index to the currents tabs description
            ReloadTabAsync( currentTabIndex, new Dictionary<string, string>(), false );

            // Change to the proper position.
            CurrentPage = Children[currentTabIndex];
        }
    }

    /// <summary>
    /// Pops pages from the navigation stack to return to the specified depth.
    /// </summary>
    /// <param name="count">The depth, or navigation stack count, to pop pages so that the
    /// <see cref="NavigationPage.NavigationStack"/> is the same count as this parameter. If this
    /// parameter is greater than the current navigation stack then no pages will be popped.</param>
    /// <returns>An asynchronous task.</returns>
    public async Task PopPageAsync( Page currentPage, int count, bool reloadPreviousPage )
    {
        if ( currentPage == null )
        {
            return;
        }

        var currentTabNavPage = currentPage.ClosestAncestor<NavigationPage>();

        // currentTabNavPage is not null-checked, so a page outside any NavigationPage throws here.
        if ( currentTabNavPage.Navigation.NavigationStack.Count < 2 )
        {
            return;
        }

        // Reload the page we are popping too if instructed to do so.
        if ( reloadPreviousPage )
        {
            // Marks the page that ends up shown for reload, below all the pages popped; the root
            // is kept.
            var previousPage = ( RockPage ) currentTabNavPage.Navigation.NavigationStack[currentTabNavPage.Navigation.NavigationStack.Count - 1 - Math.Clamp( count, 1, currentTabNavPage.Navigation.NavigationStack.Count - 1 )];

            // Not awaited, so the reload runs while the pop animates.
            previousPage.PageContent.ReloadPage();
        }

        await currentTabNavPage.PopAsync( count, true );
    }

    /// <summary>
    /// Pops to the provided page in the navigation stack. It does not check to see
    /// if the page exists other than being part of the navigation stack. It will
    /// switch to that tab if inside a tab view.
    /// </summary>
    /// <param name="page">The page to be popped to.</param>
    /// <returns>An asynchronous task.</returns>
    public async Task BringPageToFrontAsync( Page page )
    {
        var parentTabPage = Children
            .Cast<NavigationPage>()
            .Where( n => n.Navigation.NavigationStack.Contains( page ) )
            .FirstOrDefault();

        if ( parentTabPage == null )
        {
            return;
        }

        // We only are on one "tab" at at time, so if it's in the current one
        // then just pop to that page.
        if ( CurrentPage == parentTabPage )
        {
            // Both branches pop without animation. Only the tab selection differs.
            await ShellHelper.PopToPageAsync( parentTabPage, page, false );
        }

        // Otherwise we need to first navigate to the tab page and then pop.
        else
        {
            await ShellHelper.PopToPageAsync( parentTabPage, page, false );

            CurrentPage = parentTabPage;
        }
    }

    /// <summary>
    /// Gets the current display stack in order.
    /// </summary>
    /// <returns>A sequence of the pages displayed in each tab.</returns>
    public IEnumerable<Page> GetDisplayedPages()
    {
        return Children
            .Cast<NavigationPage>()
            .SelectMany( n => n.Navigation.NavigationStack )
            .ToList();
    }

    /// <summary>
    /// Gets the current page being displayed.
    /// </summary>
    /// <returns>A <see cref="Page"/> instance.</returns>
    public Page GetCurrentPage()
    {
        // Throws if the selected child is not a NavigationPage.
        return ( CurrentPage as NavigationPage ).CurrentPage;
    }

    /// <summary>
    /// Gets the page Guid represented by the menu item closest to the current page.
    /// </summary>
    /// <param name="currentPage">The current page.</param>
    /// <returns>A <see cref="Guid"/> that represents the page Guid.</returns>
    public Guid GetHomepageGuidFromPage( Page currentPage )
    {
        var currentTab = currentPage.ClosestAncestor<NavigationPage>();

        if ( currentTab != null )
        {
            var currentTabIndex = Math.Max( 0, Children.IndexOf( currentTab ) );

            var hostPage = ( ( NavigationPage ) Children[currentTabIndex] ).RootPage as RockPage;

            if ( hostPage != null )
            {
                // Uses the root's LocalPage, so a root page whose LocalPage is null throws here.
                return hostPage.PageContent.LocalPage.Guid;
            }
        }

        // Backup
        return LocalPageService.GetHomepage().Guid;
    }

    /// <summary>
    /// Determines if a tab switch is even possible. Checks the tab type. If we are requesting
    /// to switch to a hidden tab or page instead of using Xamarin's static assumption that
    /// any tab is swipeable, we check the index of the navigation page against the
    /// type of page we have set. If we are using a tab that is going to navigate to a page
    /// instead of show tabs, like Login or Actions we cancel the request and instead navigate
    /// to the page. This is run during the TabbedPage.CurrentPageChanging event.
    /// </summary>
    public bool ShouldSwitchToTabAtIndex( int index )
    {
        /*
         * We call this method from the TabbedPage.CurrentPageChanging event to determine
         * if we should allow the Xamarin event to continue or if we should stop it. Since
         * this is all on the UI thread we don't want to do much work here so it appears to hang
         * the user's experience.
         *
         * We want to return true/false right away and then use InvokeOnMainThreadAsync to navigate
         * to the specific page needed. Xamarin actually prints warnings in the debug console when
         * canceling the tab change via the CurrentPageChanging event. Those warnings are
         *
         * Page '' is navigating from a command that does not implement INavigation, returning null from Application.GetCurrentPage(). Use Shell for navigation or supply your own INavigation for non-Shell platforms
         * This warning is as a result of canceling a tab switch.
         *
         * The warning can be ignored.
         */

        if ( index >= Children.Count )
        {
            // An out-of-range index cancels the switch instead of throwing.
            return false;
        }

        var navigationPage = ( NavigationPage ) Children[index];
        var page = ( RockPage ) navigationPage.Navigation.NavigationStack[0];

        // Check explicitly for the Login
        var menuItem = MobilePageType.Undefined;

        // Prefers the already-loaded LocalPage and only looks up the service when it is missing.
        if ( page.PageContent.LocalPage != null )
        {
            menuItem = page.PageContent.LocalPage.PageType;
        }
        else
        {
            // Get from service...kind of expensive.
            var localPage = LocalPageService.Get( page.PageContent.PageGuid );

            if ( localPage != null )
            {
                menuItem = localPage.PageType;
            }
        }

        // If it's a link or an action then just navigate to it.
        if ( menuItem == MobilePageType.HyperlinkAction || menuItem == MobilePageType.ActionSheet )
        {
            // Not awaited, so this method can return right away while the link or action page
            // opens once the cancelled switch has finished.
            MainThread.InvokeOnMainThreadAsync( async () =>
            {
                await Task.Yield(); // Prevents any deadlock when canceling the tab.
                await AppState.Current.NavigateToPage( CurrentPage, page.PageContent.PageGuid, NavigateMode.Push, null, false );
            } );

            // Returning false cancels the tab switch. The link or action page opens on top of the
            // current tab instead.
            return false;
        }

        return true;
    }

    #region Event Handlers

    /// <summary>
    /// Handles the DarkModeChanged event of the PlatformUtils control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void PlatformUtils_DarkModeChanged( object sender, EventArgs e )
    {
        this.UpdateDarkModeCss();
    }

    /// <summary>
    /// Handles the PropertyChanged event of the AppState control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void AppState_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
        // Reload our menu items list. This will populate it with items that are specific
        // for the current state of the app and authenticated user.
        if ( e.PropertyName == nameof( AppState.CurrentPerson ) )
        {
            // Notify the ShellViewModel that the person has changed, let it reload the MenuItems
            ViewModel.ReloadMenuItems();

            // Get the originally selected tab so we can set the current page back to it without causing 
            // flicker.
            var currentTabRootPageGuid = ( ( RockPage ) ( CurrentPage as NavigationPage ).Navigation.NavigationStack[0] ).PageContent.PageGuid;

            // Loop through all existing tabs and check to see if they are still on the
            // page list. If they are not then remove them.
            var rootTabs = Children.ToList();

            foreach ( var rootTabPage in rootTabs )
            {
                var rootPageGuid = ( ( RockPage ) ( rootTabPage as NavigationPage ).Navigation.NavigationStack[0] ).PageContent.PageGuid;

                // Check if it still exists in the view model.
                if ( !ViewModel.MenuItems.Any( a => a.Guid == rootPageGuid ) )
                {
                    Children.Remove( rootTabPage );
                }
            }

            for ( int i = 0; i < ViewModel.MenuItems.Count; i++ )
            {
                // Check to see if the page for this menu item exists at the proper zero based tab position.
                var menuItem = ViewModel.MenuItems[i];

                // A tab already at position i with the matching Guid is left as is, which keeps
                // its navigation stack.
                if ( Children.Count > i && ( ( RockPage ) ( Children[i] as NavigationPage ).Navigation.NavigationStack[0] ).PageContent.PageGuid == menuItem.Guid )
                {
                    continue;
                }

                // Otherwise we need to insert it after the previous menu item.

                // Setup the initial rockpage for this tabbed navigation view.
                if ( Children.Count < 5 )
                {
                    Children.Insert( i, SetupTabForMenuItem( menuItem ) );
                }
            }

            // Ensure we select the proper tab.
            var newSelectedTab = Children.SingleOrDefault( a => ( ( RockPage ) ( a as NavigationPage ).Navigation.NavigationStack[0] ).PageContent.PageGuid == currentTabRootPageGuid );

            // Use CurrentPage because the event notice doesn't give us a reference to the
            // TabbedPage or Shell anymore.
            CurrentPage = newSelectedTab ?? Children[0];
        }
    }

    #endregion
}
