using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using AlohaKit.Animations.Helpers;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Effects;
using IxroVo.ViewModels;

namespace IxroVo.UI.Shells
{
    /// <summary>
    /// Shell subclass that uses a flyout menu for navigation.
    /// </summary>
    public partial class FlyoutShell : FlyoutPage, IRockShell
    {
        #region Properties

        private bool _showMenuButton = false;
        private readonly Guid _homePageGuid;

        /// <summary>
        /// Gets or sets whether the menu button should be shown on pages.
        /// </summary>
        public bool ShowMenuButton
        {
            get => _showMenuButton;
            set
            {
                // Raising both changing and changed lets the binding on each page's menu button
                // pick up the new value.
                OnPropertyChanging( nameof( ShowMenuButton ) );
                _showMenuButton = value;
                OnPropertyChanged( nameof( ShowMenuButton ) );
            }
        }

        /// <summary>
        /// Gets the view model that contains all the data needed for the <see cref="FlyoutShell"/>.
        /// </summary>
        /// <value>The view model that contains all the data needed for the <see cref="FlyoutShell"/>.</value>
        public ShellViewModel ViewModel { get; }

        #endregion 

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FlyoutShell"/> class.
        /// </summary>
        public FlyoutShell()
        {
            // Mark time of initialization for performance info.
            Utilities.Profiler.Mark( "Flyout Shell Initializing" );

            // The view model is created before BindingContext is set, so bindings in the flyout
            // XAML resolve against it.
            ViewModel = new ShellViewModel( this );
            BindingContext = ViewModel;

            this.AddCssClass( "flyout-shell" );
            this.UpdateDarkModeCss();
            this.UpdateDeviceTypeCss();

            // Get the homepage to cache it in a field.
            _homePageGuid = LocalPageService.GetHomepage().Guid;

            Flyout = InitializeFlyoutMenu( AppState.Current.AppearanceSettings.FlyoutXaml );

            // The shell keeps listening to AppState for its whole life, because it never
            // unsubscribes.
            AppState.Current.PropertyChanged += AppState_PropertyChanged;

            // Mark time of initialization for performance info.
            Utilities.Profiler.Mark( "Flyout Shell Initialized" );
        }

        #endregion

        #region Event Handlers

        /// <inheritdoc/>
        protected override void OnHandlerChanged()
        {
            // The base decision is read here and stored in ShowMenuButton, while the override
            // below returns false. The platform's own toolbar button stays hidden, and the custom
            // menu icon in the title view follows the base decision instead.
            ShowMenuButton = base.ShouldShowToolbarButton();

            base.OnHandlerChanged();
        }

        /// <inheritdoc/>
        public override bool ShouldShowToolbarButton()
        {
            return false;
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            var platform = PlatformUtils.Current;

            // Attaching and detaching are paired on Parent, so a shell removed from the window
            // stops reacting to dark mode changes.
            if ( Parent != null )
            {
                platform.DarkModeChanged += PlatformUtils_DarkModeChanged;
            }
            else
            {
                platform.DarkModeChanged -= PlatformUtils_DarkModeChanged;
            }
        }

        /// <inheritdoc/>
        public async Task SetRootPageAsync( Guid rootPageGuid, Dictionary<string, string> queryStringParameters = null, bool waitForReady = false )
        {
            // Configure the root page to be displayed.
            var rockPage = new RockPage
            {
                PageContent = new RockPageView
                {
                    PageGuid = rootPageGuid,
                    QueryStringParams = queryStringParameters ?? new Dictionary<string, string>()
                }
            };

            // The root page gets the menu icon (no back arrow) and a configured toolbar.
            PreparePage( rockPage, false, true );

            var navigationPage = new NavigationPage( rockPage );
            navigationPage.AddCssClass( "navigation-bar" );
            navigationPage.Behaviors.Add( new AndroidStatusBarColorBehavior() );

            // If requested, wait until PageReady is complete.
            if ( waitForReady )
            {
                // The wait happens before Detail is assigned, so the old detail stays visible
                // until the new root is ready.
                await rockPage.PageContent.WaitForReadyAsync();
            }

            Detail = navigationPage;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes the flyout menu.
        /// </summary>
        /// <param name="xaml">The custom XAML to use for this flyout menu.</param>
        private ContentPage InitializeFlyoutMenu( string xaml )
        {
            var flyoutPage = new ContentPage();
            flyoutPage.AddCssClass( "flyout-menu" );

            if ( xaml.IsNotNullOrWhiteSpace() )
            {
                // The wrapper turns the custom fragment into a full ContentPage document before
                // LoadFromXaml parses it.
                xaml = XamlExtensions.WrapOuterXamlContent( xaml, nameof( ContentPage ) );

                try
                {
                    flyoutPage.LoadFromXaml( xaml );
                }
                catch ( Exception ex )
                {
                    // If the XAML fails to load, an error box is shown and the method returns
                    // early. The default title and the menu selection hooks are then skipped.
                    flyoutPage.Content = ex.GetNotificationBox( "An error occurred trying to display this content." );
                    return flyoutPage;
                }
            }

            // FlyoutPage requires its Flyout page to have a Title, so a default is supplied when
            // the XAML sets none.
            flyoutPage.Title ??= "Menu";

            // If they are using a ListView then use the built in handeling
            // to navigate between pages.
            var listView = flyoutPage.Content as ListView ?? flyoutPage.Content.GetChildren<View>()
                .Where( d => d is ListView )
                .Cast<ListView>()
                .FirstOrDefault();

            if ( listView != null )
            {
                listView.ItemSelected += ListView_ItemSelected;
            }

            // If they are using a CollectionView then bind to the
            // SelectionChanged event to handle page changes.
            var collectionView = flyoutPage.Content as CollectionView ?? flyoutPage.Content.GetChildren<View>()
                .Where( d => d is CollectionView )
                .Cast<CollectionView>()
                .FirstOrDefault();

            if ( collectionView != null )
            {
                collectionView.SelectionChanged += CollectionView_SelectionChanged;
            }

            return flyoutPage;
        }

        /// <summary>
        /// Called when the selection has been changed on <see cref="CollectionView"/>.
        /// Performs the navigation behavior requested on the underlying model.
        /// </summary>
        /// <param name="sender">The <see cref="CollectionView"/> that invoked this event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> data object with the event data.</param>
        private void CollectionView_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // Clearing the selection below raises this event again with no items, and this check
            // ignores that second event.
            if ( e.CurrentSelection.Count != 1 )
            {
                return;
            }

            if ( !( e.CurrentSelection[0] is LocalPage localPage ) )
            {
                return;
            }

            // This cast assumes Detail is a NavigationPage whose top page is a RockPage. Any other
            // page there throws.
            var currentPage = ( RockPage ) ( ( NavigationPage ) Detail ).Navigation.NavigationStack.Last();

            IsPresented = false;

            AppState.Current.NavigateToPage( currentPage, localPage.Guid, NavigateMode.Show, null, false );

            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                // On Android the selection is cleared after a 250 ms delay rather than at once.
                // Returning false makes the timer fire only once.
                Dispatcher.StartTimer( TimeSpan.FromMilliseconds( 250 ), () =>
                {
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        ( ( CollectionView ) sender ).SelectedItem = null;
                    } );

                    return false;
                } );
            }
            else
            {
                ( ( CollectionView ) sender ).SelectedItem = null;
            }
        }

        /// <summary>
        /// Prepares the page.
        /// </summary>
        /// <param name="rockPage">The page to be prepared.</param>
        /// <param name="hasBack">Set to <c>true</c> if the page has a back arrow button.</param>
        /// <param name="setupToolbar">Set to <c>true</c> if the toolbar buttons should be configured.</param>
        public void PreparePage( RockPage rockPage, bool hasBack, bool setupToolbar )
        {
            if ( setupToolbar )
            {
                // The default back button is always hidden because the title view supplies its own
                // menu or back icon.
                NavigationPage.SetHasBackButton( rockPage, false );

                string iconUrl = null;
                Action tappedAction = null;

                if ( !hasBack )
                {
                    // A page without a back arrow gets the menu icon, which opens the flyout.
                    tappedAction = () =>
                    {
                        IsPresented = true;
                    };

                    iconUrl = "resource://IxroVo.Resources.Menu.png";
                }
                else
                {
                    tappedAction = async () =>
                    {
                        // The back arrow pops only if the page agrees to unload.
                        if ( !await rockPage.CanUnloadAsync() )
                        {
                            return;
                        }

                        await ( ( NavigationPage ) Detail ).PopAsync();
                    };

                    iconUrl = "resource://IxroVo.Resources.Back.png";
                }

                RockPage.SetTitleView( rockPage, iconUrl, tappedAction, !hasBack );

                if ( !hasBack )
                {
                    // Only the menu icon follows ShowMenuButton. The back icon is always visible.
                    rockPage.LeftToolbarButton.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( ShowMenuButton ), mode: BindingMode.Default, source: this ) );
                }
            }

            // Add an effect to the page to detect a long touch and show the admin interface.
            rockPage.Effects.Add( new AdminOverlayEffect
            {
                Command = ( Application.Current as App ).ShowAdminInterfaceCommand
            } );
            

            // Mark the page as "ready", which basically prepares everything for first-time display (visible or not).
            rockPage.PageContent.PreparePageForShow();
        }

        /// <inheritdoc/>
        public async Task NavigateToPageAsync( Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParameters, bool waitForReady )
        {
            // The navigation page is the one holding currentPage. When currentPage is null, Detail
            // is used.
            var navigationPage = currentPage == null
                ? ( NavigationPage ) Detail
                : currentPage.ClosestAncestor<NavigationPage>();

            // If currentPage is not inside a NavigationPage, Detail is used when it is one. If
            // Detail is something else, navigationPage stays null.
            if ( navigationPage == null )
            {
                if ( Detail == null )
                {
                    return;
                }

                if ( Detail is NavigationPage )
                {
                    navigationPage = ( NavigationPage ) Detail;
                }
            }

            // Navigating to the homepage never pushes a new page. It reloads or inserts the home
            // page at the root and clears the stack.
            if ( pageGuid == _homePageGuid )
            {
                IsPresented = false;

                await ShellHelper.ReloadHomePageAsync( this, navigationPage, _homePageGuid, queryStringParameters, waitForReady );

                return;
            }

            var page = LocalPageService.Get( pageGuid );

            if ( page == null )
            {
                return;
            }

            // Create the page and drop it into the Tab page.
            var rockPage = new RockPage
            {
                PageContent = new RockPageView
                {
                    PageGuid = page.Guid,
                }
            };

            if ( queryStringParameters != null )
            {
                rockPage.PageContent.QueryStringParams = queryStringParameters;
            }

            // Only Push gets a back arrow. The toolbar is configured for Show and Push, so Replace
            // pages get neither the menu icon nor the back arrow.
            PreparePage( rockPage, mode == NavigateMode.Push, mode == NavigateMode.Show || mode == NavigateMode.Push );

            // If requested, wait until PageReady is complete.
            if ( waitForReady )
            {
                // Waiting reloads the page before it is pushed, so it appears already populated.
                await rockPage.PageContent.ReloadPage();
            }

            // Only Push animates. Show and Replace swap the page in without a transition.
            var animated = mode == NavigateMode.Push;

            await navigationPage.PushAsync( rockPage, animated );

            if ( mode == NavigateMode.Replace )
            {
                // Replace removes the page just under the new one but keeps the root. For example,
                // [root, A, B] plus C becomes [root, A, C]. A two-page stack is left as it is.
                if ( navigationPage.Navigation.NavigationStack.Count > 2 )
                {
                    NavigationPage.SetTitleView( navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2], null );
                    navigationPage.Navigation.RemovePage( navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 2] );
                }
            }
            else
            {
                // Pages at index 1 are removed until Push leaves at most nine pages and Show two.
                // For example, Show turns [root, A, B, C] into [root, C].
                while ( navigationPage.Navigation.NavigationStack.Count >= ( mode == NavigateMode.Push ? 10 : 3 ) )
                {
                    // The title view is cleared before removal so the removed page lets go of its
                    // toolbar view.
                    NavigationPage.SetTitleView( navigationPage.Navigation.NavigationStack[1], null );
                    navigationPage.Navigation.RemovePage( navigationPage.Navigation.NavigationStack[1] );
                }
            }

            IsPresented = false;
        }

        /// <inheritdoc/>
        public void NavigateToHomepage( Page currentPage )
        {
            // Send user to home page of the app.
            _ = NavigateToPageAsync( currentPage, _homePageGuid, NavigateMode.Show, new Dictionary<string, string>(), false );
        }

        /// <inheritdoc/>
        public async Task PopPageAsync( Page currentPage, int count, bool reloadPreviousPage )
        {
            var navigationPage = ( NavigationPage ) Detail;

            // A stack of fewer than two pages has nothing to pop.
            if ( navigationPage.Navigation.NavigationStack.Count < 2 )
            {
                return;
            }

            if ( reloadPreviousPage )
            {
                // The page that ends up shown is reloaded, below all the pages popped; the root is kept.
                ( ( ( RockPage ) navigationPage.Navigation.NavigationStack[navigationPage.Navigation.NavigationStack.Count - 1 - Math.Clamp( count, 1, navigationPage.Navigation.NavigationStack.Count - 1 )] ).PageContent ).ReloadPage();
            }

            await navigationPage.PopAsync( count, true );
        }

        /// <inheritdoc/>
        public Task BringPageToFrontAsync( Page page )
        {
            return ShellHelper.PopToPageAsync( ( NavigationPage ) Detail, page, false );
        }

        /// <inheritdoc/>
        public IEnumerable<Page> GetDisplayedPages()
        {
            // A copy is returned, so callers can iterate it while the stack changes.
            return new List<Page>( ( ( NavigationPage ) Detail ).Navigation.NavigationStack );
        }

        /// <inheritdoc/>
        public Page GetCurrentPage()
        {
            return ( ( NavigationPage ) Detail ).CurrentPage;
        }

        /// <inheritdoc/>
        public Guid GetHomepageGuidFromPage( Page currentPage )
        {
            // Every page in this shell shares one homepage, so the page argument is ignored.
            return _homePageGuid;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the <see cref="PropertyChanged"/> event of <see cref="AppState"/>.
        /// </summary>
        /// <param name="sender">The object that raised this event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> that describes this event.</param>
        private void AppState_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( AppState.DeviceData ) )
            {
                // Device data can change whether the menu button should show, so the base decision
                // is read again here.
                ShowMenuButton = base.ShouldShowToolbarButton();
            }
            else if ( e.PropertyName == nameof( AppState.CurrentPerson ) )
            {
                // Menu items depend on the signed-in person.
                ViewModel.ReloadMenuItems();
            }
        }

        /// <summary>
        /// Event that occurs when an item on the menu is selected.
        /// </summary>
        /// <param name="sender">The <see cref="ListView"/> that triggered this event.</param>
        /// <param name="e">The <see cref="SelectedItemChangedEventArgs"/> that describes this event.</param>
        private void ListView_ItemSelected( object sender, SelectedItemChangedEventArgs e )
        {
            // Clearing SelectedItem below raises this event with null, and this check ignores it.
            if ( e.SelectedItem is not LocalPage localPage )
            {
                return;
            }

            var currentPage = ( RockPage ) ( ( NavigationPage ) Detail ).Navigation.NavigationStack.Last();

            IsPresented = false;

            AppState.Current.NavigateToPage( currentPage, localPage.Guid, NavigateMode.Show, null, false );

            if ( DeviceInfo.Platform == DevicePlatform.Android )
            {
                // As with the CollectionView, on Android the selection is cleared after a 250 ms
                // delay.
                Dispatcher.DispatchDelayed( TimeSpan.FromMilliseconds( 250 ), () =>
                {
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        ( ( ListView ) sender ).SelectedItem = null;
                    } );
                } );
            }
            else
            {
                ( ( ListView ) sender ).SelectedItem = null;
            }
        }

        /// <summary>
        /// Handles the DarkModeChanged event of the control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PlatformUtils_DarkModeChanged( object sender, EventArgs e )
        {
            this.UpdateDarkModeCss();
        }

        #endregion
    }
}
