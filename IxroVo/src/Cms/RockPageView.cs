using System.Text.Json.Nodes;
using System.Web;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.StyleSheets;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;

using IxroVo.Blocks;
using IxroVo.Enums;
using IxroVo.Lava;
using IxroVo.Models;
using IxroVo.Security;
using IxroVo.UI.Shells;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using IView = Microsoft.Maui.IView;

namespace IxroVo.Cms
{
    /// <summary>
    /// A View that handles presenting a Rock Page based on a <see cref="LocalPage"/>.
    /// </summary>
    public class RockPageView : ContentView
    {
        #region Fields

        /// <summary>
        /// The current query string parameters on the request.
        /// </summary>
        private Dictionary<string, string> _queryStringParams = new Dictionary<string, string>( System.StringComparer.OrdinalIgnoreCase );

        /// <summary>
        /// Is true if this is the first time the view appearing event has been triggered.
        /// </summary>
        private bool _isFirstAppear = true;

        /// <summary>
        /// This completes only once. TrySetResult keeps later reloads from throwing, and
        /// WaitForReadyAsync returns at once after the first load, including a load that stopped at
        /// the authorization check.
        /// </summary>
        private readonly TaskCompletionSource<bool> _pageIsReadyTask = new TaskCompletionSource<bool>();

        #endregion

        #region Properties

        /// <summary>
        /// The callback to be called when the content has been built and has appeared.
        /// </summary>
        internal Action ContentAppearing { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier of the page that will be loaded when
        /// <see cref="ReloadPage"/> is called.
        /// </summary>
        public Guid PageGuid { get; set; }

        /// <summary>
        /// Gets or sets the page that will be loaded when <see cref="ReloadPage"/> is called.
        /// </summary>
        public LocalPage LocalPage
        {
            get
            {
                return _localPage;
            }
            set
            {
                OnPropertyChanging();
                _localPage = value;
                OnPropertyChanged();
            }
        }

        private LocalPage _localPage;

        /// <summary>
        /// Gets or sets the query string parameters that will be passed to each block that is loaded.
        /// </summary>
        public Dictionary<string, string> QueryStringParams
        {
            get
            {
                return _queryStringParams;
            }
            set
            {
                // The incoming dictionary is copied with a case-insensitive comparer. A null value
                // throws ArgumentNullException, and later changes to the caller's dictionary are
                // not seen here.
                _queryStringParams = new Dictionary<string, string>( value, System.StringComparer.OrdinalIgnoreCase );
            }
        }

        /// <summary>
        /// Get or sets the <see cref="ViewModel"/> that will be used for rendering or
        /// manipulating this page.
        /// </summary>
        public PageViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                OnPropertyChanging();
                _viewModel = value;
                OnPropertyChanged();
            }
        }

        private PageViewModel _viewModel;

        /// <summary>
        /// The view that should be placed on the left of the toolbar.
        /// </summary>
        internal View LeftToolbarButton { get; private set; }

        private bool _isLoading;
        private string _pendingRedirect;
        private List<WeakReference<IBlockBase>> _currentBlocks;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="RockPageView"/> that can be used to render
        /// a Rock Page.
        /// </summary>
        public RockPageView()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the render when they would have called ViewWillAppear. We use this
        /// to detect if a reload needs to be performed. This is because MAUI will send appear events
        /// before it is actually appearing and MAUI will first need to do some work to calculate it's
        /// position which if we mess with this page it will cause a crash.
        /// </summary>
        public void ViewWillAppear()
        {
            // The page reloads on its first appearance, and after that only when the page is set
            // to auto refresh.
            if ( _isFirstAppear || LocalPage?.AutoRefresh == true )
            {
                _ = ReloadPage();
            }
        }

        /// <summary>
        /// Waits for the page to have loaded and rendered all of it's blocks / content.
        /// If the page has never been navigated to then <see cref="ReloadPage"/> will also
        /// be called.
        /// </summary>
        /// <returns></returns>
        public Task WaitForReadyAsync()
        {
            // This starts a load only if none has started yet. Otherwise it just waits for the
            // first load to finish.
            if ( _isFirstAppear )
            {
                _ = ReloadPage();
            }

            return _pageIsReadyTask.Task;
        }

        /// <summary>
        /// Prepares the navigation stack for showing this page. Specifically it needs to
        /// set the navigation bar appearance.
        /// </summary>
        public void PreparePageForShow()
        {
            var localPage = LocalPageService.Get( PageGuid );

            if ( base.Parent is Page parentPage )
            {
                NavigationPage.SetHasNavigationBar( parentPage, !localPage.HideNavigationBar );
            }
        }

        /// <summary>
        /// Reloads the page from start to finish. This will trigger a refresh of the
        /// page from the local database and re-render everything including all blocks.
        /// </summary>
        public async Task ReloadPage()
        {
            // This is cleared before the first await, so a ViewWillAppear or WaitForReadyAsync
            // call that arrives while this load is running does not start a second load. Only
            // AutoRefresh pages reload again on later appears.
            _isFirstAppear = false;
            // While this is true, Redirect only records its target. The target is then handled by
            // ProcessPendingRedirect after the layout has been built, so a Redirect element met
            // during XAML loading never navigates in the middle of the build.
            _isLoading = true;
            // Clearing removes the previous page's stylesheet, so styles from an earlier load or
            // redirect do not build up.
            Resources.Clear();
            LocalPage = LocalPageService.Get( PageGuid );

            Profiler.Mark( $"Rock Page {LocalPage.Title} Loading" );

            ViewModel = new PageViewModel( this );
            BindingContext = ViewModel;

            if ( ( Parent as Page ) is Page pg )
            {
                NavigationPage.SetHasNavigationBar( pg, !LocalPage.HideNavigationBar );
            }

            // If the person is not authorized to view this page then
            // check if there is a login page to show, otherwise just
            // display a warning about not being authorized.
            if ( !Security.Authorization.IsAuthorized( LocalPage.AuthorizationRules ) )
            {
                var setting = LocalSettingService.GetCurrentSettings();

                if ( AppState.Current.CurrentPerson == null && setting.LoginPageGuid.HasValue )
                {
                    // The ReturnPage parameter also stays in this view's QueryStringParams after
                    // the login page is shown.
                    QueryStringParams.AddOrReplace( "ReturnPage", PageGuid.ToStringSafe() );
                    await AppState.Current.NavigateToPage( this.GetXamPage(), setting.LoginPageGuid.Value, NavigateMode.Show, QueryStringParams );
                }
                else
                {
                    DisplayNotificationBox( new NotificationBox
                    {
                        NotificationType = NotificationType.Error,
                        Text = "You are not authorized to view this page."
                    } );
                }

                // Ready is signalled on this path too, so callers of WaitForReadyAsync do not wait
                // forever on a page the viewer may not see.
                _pageIsReadyTask.TrySetResult( true );

                return;
            }

            if ( LocalPage.CssStyles.IsNotNullOrWhiteSpace() )
            {
                using var reader = new StringReader( LocalPage.CssStyles );

                Resources.Add( StyleSheet.FromReader( reader ) );
            }

            if ( LocalPage.CssClasses.IsNotNullOrWhiteSpace() )
            {
                this.AddCssClass( LocalPage.CssClasses );
            }

            // The spinner stays in place until LoadPageContentAsync replaces Content with the
            // built layout or with an error box.
            Content = new StackLayout
            {
                Children =
                {
                    new ActivityIndicator()
                }
            };

            // ViewModel has to be assigned before this call, because GetCommonMergeFields reads
            // ViewModel.PageValues and the handler is resolved through ViewModel.
            ExecuteLavaEvent( "Load", null );

            // Build the key to track this page view.
            var apiKey = $"{PageGuid}";
            var apiKeyParameters = string.Empty;
            if ( QueryStringParams.Any() )
            {
                // The values are not URL-encoded. For example, PersonId=5 and Tab=2 give the key
                // "<guid>?PersonId=5&Tab=2", in the dictionary's enumeration order.
                apiKeyParameters = QueryStringParams.Select( kvp => $"{kvp.Key}={kvp.Value}" ).ToList().AsDelimited( "&" );
                apiKey = $"{apiKey}?{apiKeyParameters}";
            }

            // Save the page view interaction.
            IxroVo.Models.LocalInteractionService.SavePageInteraction( PageGuid, "View", LocalPage.Title, apiKey );

            // Start a background task to post interactions back to the server while the page gets loaded.
            _ = Task.Run( () =>
            {
                // This is a safe call. It doesn't matter if multiple things try to
                // start it at the same time, only one running version will be active at a time.
                ( Microsoft.Maui.Controls.Application.Current as App ).DrainInteractionQueue();
            } );

            await LoadPageContentAsync();

            // Removing the handler before adding it means that repeated reloads leave exactly one
            // subscription.
            AppState.Current.PropertyChanged -= AppState_PropertyChanged;
            AppState.Current.PropertyChanged += AppState_PropertyChanged;

            _pageIsReadyTask.TrySetResult( true );
        }

        /// <summary>
        /// Displays the notification box on this view.
        /// </summary>
        /// <param name="notificationBox">The notification box to be displayed on the view.</param>
        private void DisplayNotificationBox( NotificationBox notificationBox )
        {
            Content = new StackLayout
            {
                Children =
                {
                    notificationBox
                }
            };
        }

        /// <summary>
        /// Loads the page content asynchronously. Will build the xaml from <see cref="LocalPage.Layout"/>
        /// and then load each block.
        /// </summary>
        /// <returns></returns>
        private async Task LoadPageContentAsync()
        {
            // The layout is built on an off-screen page so that its DescendantAdded event can
            // capture zones, blocks and redirects while the tree is being created.
            var temporaryView = new ContentPage();

            // Initialize each zone that gets added to the page.
            IList<IBlockBase> blocks = new List<IBlockBase>();

            // This runs for each element while LoadFromXaml builds the tree. Zones are initialized
            // at once, blocks are only collected here, and Redirect elements only queue a target
            // because _isLoading is true.
            EventHandler<ElementEventArgs> descendantAdded = ( sender, e ) =>
            {
                if ( e.Element is Zone zone )
                {
                    this.PrepareZone( zone );
                }
                else if ( e.Element is IBlockBase block )
                {
                    // Only add a block once, otherwise RockAction entries that get stored
                    // in the BlockViewModel will get executed multiple times.
                    if ( !blocks.Contains( block ) )
                    {
                        blocks.Add( block );
                    }
                }
                else if ( e.Element is Redirect redirect )
                {
                    // RedirectSent makes sure an element that is added to the tree more than once
                    // still causes only one redirect. If several redirects are queued, the last
                    // one overwrites the others.
                    if ( redirect.PageGuid.HasValue && !redirect.RedirectSent )
                    {
                        redirect.RedirectSent = true;

                        this.Redirect( redirect.PageGuid.Value, redirect.QueryString );
                    }
                }
            };

            try
            {
                temporaryView.DescendantAdded += descendantAdded;

                var xaml = LocalPage.Layout.LayoutXaml;
                // Layouts that still use the Xamarin.Forms XML namespace are rewritten to the MAUI
                // namespace, so their elements resolve when the XAML is loaded.
                if ( xaml.Contains( "http://xamarin.com/schemas/2014/forms" ) )
                {
                    xaml = xaml.Replace( "http://xamarin.com/schemas/2014/forms", "http://schemas.microsoft.com/dotnet/2021/maui" );
                }

                temporaryView.LoadFromXaml( xaml );

                Profiler.Mark( $"Rock Page {LocalPage.Title} Loaded From XAML" );

                // Create a list of tasks so we can wait for the blocks to complete
                // their prepare, but we will still allow the page to show.
                var blockTasks = new List<Task>();

                // Blocks are prepared only after the whole tree exists, so each block already has
                // its Zone parent. All preparations run at the same time.
                foreach ( var block in blocks )
                {
                    blockTasks.Add( PrepareBlockAsync( block ) );
                }

                // Weak references keep GetCurrentBlocks from holding on to blocks after their
                // content has been replaced.
                _currentBlocks = blocks.Select( b => new WeakReference<IBlockBase>( b ) ).ToList();

                // Wait until the content is ready to show, or 5 seconds, whichever
                // happens first.
                await Task.WhenAny( Task.Delay( 5000 ), Task.WhenAll( blockTasks.ToArray() ) );
            }
            catch ( Exception ex )
            {
                await MainThread.InvokeOnMainThreadAsync( () => DisplayNotificationBox( ex.GetNotificationBox( "An error occurred trying to display this content." ) ) );

                return;
            }
            finally
            {
                temporaryView.DescendantAdded -= descendantAdded;
            }

            try
            {
                // When a redirect is pending, the content just built is never shown. The redirect
                // either reloads this view with the new page or replaces the application's main
                // page.
                if ( !await ProcessPendingRedirect() )
                {
                    await MainThread.InvokeOnMainThreadAsync( () =>
                    {
                        var newContent = temporaryView.Content;

                        // We do this on Android because MAUI currently has an issue with
                        // verifying the parent is not being changed.
                        if ( OperatingSystem.IsAndroid() )
                        {
                            // The content is detached from the temporary page and from its parent
                            // before it is wrapped in the Grid. Otherwise it would be reparented
                            // while it is still attached.
                            temporaryView.Content = null;
                            newContent.Parent = null;

                            // Rock Page's should not be limited to the vertical height of
                            // the parent. If you need that then set ContentView.VerticalOptions
                            // to Start or Center.
                            newContent = new Grid
                            {
                                newContent
                            };
                        }

                        // Make sure the content is no longer parented on the object as we are
                        // going to switch to a different object.
                        temporaryView.Content = null;

                        // Update our outer content with the loaded content.
                        Content = newContent;

                        // Call the callback that let's the Shell figure out that it
                        // should reload itself now.
                        ContentAppearing?.Invoke();

                        // Old versions of MAUI with fast renderers had a bug where CSS was not automatically
                        // hooked up. If we are running in that legacy renderer mode then do some extra work
                        // for it.
                        Content.ReloadCssStyles();
                    } );
                }
            }
            catch ( Exception ex )
            {
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    DisplayNotificationBox( ex.GetNotificationBox( "An error occurred trying to display this content." ) );
                } );
            }
            finally
            {
                _isLoading = false;
            }
        }

        /// <summary>
        /// Prepares a zone for display. This will initialize it with a model and prepare
        /// the view.
        /// </summary>
        /// <param name="zone">The zone to be prepared.</param>
        private void PrepareZone( Zone zone )
        {
            try
            {
                zone.InitializeZone( this );
            }
            catch ( Exception ex )
            {
                var notificationBox = ex.GetNotificationBox( "An error occurred trying to display this content." );

                if ( zone?.Parent is Layout parentLayout )
                {
                    // Insert before Remove so the error box takes the zone's exact position in the
                    // parent layout.
                    parentLayout.Children.Insert( parentLayout.Children.IndexOf( zone ), notificationBox );
                    parentLayout.Children.Remove( zone );
                }
                else if ( zone?.Parent is ContentView parentContentView )
                {
                    parentContentView.Content = notificationBox;
                }
            }
        }

        /// <summary>
        /// Prepares a block for display. This will initialize it with a view model and
        /// call the OnInitialized method for the block if one is found.
        /// </summary>
        /// <param name="block">The block that is to be prepared.</param>
        /// <returns>A task that indicates when the block initialization has completed.</returns>
        private async Task PrepareBlockAsync( IBlockBase block )
        {
            // The block must be a View placed directly inside a Zone. If a cast fails, only this
            // task is faulted, and the Task.WhenAny wait does not rethrow that exception.
            var view = ( View ) block;
            var zone = ( Zone ) view.Parent;

            try
            {
                await block.InitializeBlockAsync( zone );
            }
            catch ( Exception ex )
            {
                // The error box is inserted at the block's index before the block is removed, so
                // the order of the other children in the zone stays the same.
                zone.Children.Insert( zone.Children.IndexOf( view ), ex.GetNotificationBox( "An error occurred trying to display this content." ) );
                zone.Children.Remove( view );
            }
        }

        /// <summary>
        /// Processes the pending redirect. Can redirect to a different layout on
        /// the same page or to a different page.
        /// </summary>
        /// <returns>
        /// <c>true</c> if a redirect is pending and it was processed; otherwise <c>false</c>.
        /// </returns>
        private async Task<bool> ProcessPendingRedirect()
        {
            // The value is taken and cleared before any await. A Redirect raised during the reload
            // below then queues a fresh target instead of this one being handled again.
            var pendingRedirect = _pendingRedirect;
            _pendingRedirect = null;

            var ( targetPageGuid, queryParams ) = StringExtensions.ExplodePageUrl( pendingRedirect );

            if ( !targetPageGuid.HasValue )
            {
                return false;
            }

            var localPage = LocalPageService.Get( targetPageGuid.Value );

            // An unknown target page drops the redirect, and the content that has just been loaded
            // is shown.
            if ( localPage == null )
            {
                return false;
            }

            //
            // If this redirect is to a page on the outside of the shell then we need
            // to swap our shell.
            //
            if ( localPage.ShowFullScreen != LocalPage.ShowFullScreen )
            {
                if ( localPage.ShowFullScreen && Microsoft.Maui.Controls.Application.Current.MainPage is not FullscreenPageShell )
                {
                    var newShell = new FullscreenPageShell();

                    // The root page is set before the shell becomes MainPage, so the new shell
                    // already has its page when it appears.
                    await newShell.SetRootPageAsync( targetPageGuid.Value, queryParams );

                    Microsoft.Maui.Controls.Application.Current.MainPage = newShell;

                    return true;
                }
                else if ( !localPage.ShowFullScreen && Microsoft.Maui.Controls.Application.Current.MainPage is FullscreenPageShell )
                {
                    await ( Microsoft.Maui.Controls.Application.Current as App ).InitializeMainPageAsync( targetPageGuid.Value, queryParams );

                    return true;
                }

                //
                // Otherwise just fall through, below.
                //
            }

            //
            // Replace our content with the new local page content.
            //
            PageGuid = targetPageGuid.Value;
            QueryStringParams = queryParams;

            // This reload reads the PageGuid and QueryStringParams set just above, and it awaits
            // its own content load before this method returns true.
            await ReloadPage();

            return true;
        }

        /// <summary>
        /// Performs a redirect to a new local page.
        /// </summary>
        /// <param name="pageGuid">The unique identifier of the page to be redirected to.</param>
        /// <param name="queryString">The query string to be used with the redirect.</param>
        public void Redirect( Guid pageGuid, string queryString = null )
        {
            if ( queryString.IsNullOrWhiteSpace() )
            {
                Redirect( pageGuid.ToString() );
            }
            else
            {
                // For example, the query string "Id=7" gives "<guid>?Id=7". A blank query string
                // sends only the guid.
                Redirect( $"{pageGuid}?{queryString}" );
            }
        }

        /// <summary>
        /// Performs a redirect to a new target URL.
        /// </summary>
        /// <param name="target">The URL to redirect to.</param>
        public void Redirect( string target )
        {
            // Mark that a redirect needs to be processed. We will process it the
            // next time we are not loading.
            _pendingRedirect = target;

            // Outside a load, the redirect is posted to the main thread so that it runs after the
            // current call stack has returned.
            if ( !_isLoading )
            {
                // If we are currently not loading we need to break out of the stack
                // that brought us here (OnDescendentAdded) and do the redirect outside
                // that context.
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    _ = ProcessPendingRedirect();
                } );
            }
        }

        /// <summary>
        /// Gets the common merge fields used for Lava rendering.
        /// </summary>
        /// <returns>A dictionary keyed by field name that has the various objects.</returns>
        public IDictionary<string, object> GetCommonMergeFields()
        {
            var mergeFields = LavaHelper.GetCommonMergeFields();

            mergeFields.AddOrReplace( "PageParameter", QueryStringParams );
            mergeFields.AddOrReplace( "PageValues", ViewModel.PageValues );
            mergeFields.AddOrReplace( "Page", this );

            return mergeFields;
        }

        /// <summary>
        /// Executes the given block event.
        /// </summary>
        /// <param name="event">The event.</param>
        /// <param name="additionalFields">Additional merge fields to make available to the event handler.</param>
        public void ExecuteLavaEvent( string @event, Dictionary<string, object> additionalFields )
        {
            // If there is no handler then don't even let it process.
            if ( @event.IsNullOrWhiteSpace() || LocalPage == null || LocalPage.LavaEventHandler.IsNullOrWhiteSpace() )
            {
                return;
            }

            var mergeFields = GetCommonMergeFields();

            mergeFields.Add( "Event", @event );

            if ( additionalFields != null )
            {
                foreach ( var item in additionalFields )
                {
                    // AddOrIgnore means extra fields can never replace Event, PageParameter,
                    // PageValues, Page or the common fields.
                    mergeFields.AddOrIgnore( item.Key, item.Value );
                }
            }

            try
            {
                // The event handler will have properties like Refresh which would get run
                // but nothing happens.
                ViewModel.ResolveMergeFields( LocalPage.LavaEventHandler, mergeFields );
            }
            catch
            {
                // intentionally left blank.
            }
        }

        #region Mobile Platform Public Methods

        /// <summary>
        /// Gets the current URL. This is the PageGuid with a query string of any
        /// custom QueryString parameters.
        /// </summary>
        /// <returns>The current URL.</returns>
        public string GetCurrentUrl()
        {
            var result = new System.Text.StringBuilder( $"{PageGuid}" );

            if ( ( QueryStringParams != null ) && ( QueryStringParams.Count > 0 ) )
            {
                bool isFirstParam = true;

                result.Append( "?" );

                foreach ( var param in QueryStringParams )
                {
                    if ( !isFirstParam )
                    {
                        result.Append( "&" );
                    }

                    isFirstParam = false;
                    // Keys and values are URL-encoded, unlike the interaction key built in
                    // ReloadPage. For example, Name="A B" and Id="7" give "<guid>?Name=A+B&Id=7".
                    result.AppendFormat( "{0}={1}", HttpUtility.UrlEncode( param.Key ), HttpUtility.UrlEncode( param.Value ) );
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Gets the current blocks that are being rendered on this page. This
        /// can be called to find a block to interrogate or to execute actions on.
        /// </summary>
        /// <returns>An enumerable collection of <see cref="IBlockBase"/> objects.</returns>
        public IEnumerable<IBlockBase> GetCurrentBlocks()
        {
            var blocks = new List<IBlockBase>();

            // This is null before the first layout has been built, so an empty list is returned
            // then.
            if( _currentBlocks == null )
            {
                return blocks;
            }

            foreach ( var weakBlock in _currentBlocks )
            {
                if ( weakBlock.TryGetTarget(out var block ) )
                {
                    blocks.Add( block );
                }
            }

            return blocks;
        }

        #endregion

        private void AppState_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // A change to DeviceData is passed to the page handler as a Resize event.
            if ( e.PropertyName == "DeviceData" )
            {
                ExecuteLavaEvent( "Resize", null );
            }
        }

        #endregion
    }
}
