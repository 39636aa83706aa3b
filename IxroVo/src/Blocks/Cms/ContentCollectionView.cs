using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Rock.Common.Mobile.Blocks.Cms.ContentCollection;
using Rock.Common.Mobile.Enums;
using IxroVo.Commands;
using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.ViewModels;
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;
using ItemsView = Microsoft.Maui.Controls.ItemsView;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.Blocks.Cms
{
    /// <summary>
    /// Displays a view that allows the user to search for and filter content.
    /// </summary>
    [BlockTypeGuid("CC387575-3530-4CD6-97E0-1F449DCA1869")]
    public class ContentCollectionView : BlockBase<Rock.Common.Mobile.Blocks.Cms.ContentCollection.Configuration, ViewModels.BlockViewModel<Rock.Common.Mobile.Blocks.Cms.ContentCollection.Configuration>>
    {
        #region Properties

        /// <summary>
        /// The internal view model for the block.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// The sort options view. This is stored so we can hide the sort options
        /// on skip, cancel, or after a sort option is selected.
        /// </summary>
        private WeakReference<View> _sortOptionsView;

        /// <summary>
        /// Store a weak reference to the filter view so we can access it in the filter view allowing
        /// a user to clear filters or use them after the coversheet is displayed.
        /// </summary>
        private WeakReference<View> _filterView;

        /// <summary>
        /// The volatile cancellation token used to determine whether to stop
        /// waiting before loading more results after loading more results has been called.
        /// </summary>
        private CancellationTokenSource _searchCancellationTokenSource;

        /// <summary>
        /// Action that will be called to dismiss the keyboard based on the current state of the app.
        /// </summary>
        private Action _keyboardDismissAction;

        /// <summary>
        /// The view that is shown at the top of the collection of results.
        /// </summary>
        private View _headerView;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="ContentCollectionView"/> class.
        /// </summary>
        public ContentCollectionView()
        {
            // Lets the block take the remaining page height, which the star-sized results row
            // needs.
            Expands = true;
        }

        #endregion

        #region BlockBase Overrides

        /// <summary>
        /// Loads the block from its saved state without an internet connection.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            InitializeViewModel();
            ConfigureContent();

            // Perform an initial search to display results if the SearchOnLoad option is enabled.
            if ( ViewModel.ConfigurationValues.SearchOnLoad )
            {
                await PerformInitialSearchAsync();
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handle the event when a property changes within the internal view model.
        /// </summary>
        private void InternalViewModel_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // When the selected sort order value changes, update the search results.
            if ( e.PropertyName == nameof( InternalViewModel.SelectedSortOrderValue ) && _sortOptionsView != null )
            {
                // The handler runs from a property setter, possibly mid-binding. Dispatching lets
                // the sheet's selection finish before the sheet is dismissed and results are
                // reloaded.
                Dispatcher.Dispatch( async () =>
                {
                    if ( _sortOptionsView.TryGetTarget( out var sortOptionsViewNotNull ) )
                    {
                        sortOptionsViewNotNull.DismissClosestCoverSheetAsync();
                    }

                    await SearchAsync( true );
                } );
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Initializes the view model for the block.
        /// </summary>
        private void InitializeViewModel()
        {
            _viewModel = new InternalViewModel
            {
                HasMore = true,
                IndividualResultItems = [],
                GroupedResultItems = []
            };
            _viewModel.PropertyChanged += InternalViewModel_PropertyChanged;

            // Set the selected sort order to the first enabled sort order. If the enabled sort orders contains the
            // default sort order (Alphabetical), set the default sort order to that.
            if ( ViewModel.ConfigurationValues.EnabledSortOrders.Any() )
            {
                // Alphabetical wins whenever it is enabled, even if it isn't listed first.
                var enabledSortOrderValue = ViewModel.ConfigurationValues.EnabledSortOrders.Contains( ContentCollectionSearchOrder.Alphabetical.ToString() )
                    ? ContentCollectionSearchOrder.Alphabetical.ToString()
                    : ViewModel.ConfigurationValues.EnabledSortOrders.First();

                // Stored as the enum's integer text to match the Value of each option in
                // GetSortOptionsView. The two-way binding can then select the right option; for
                // example, an enum member with value 2 is stored as "2".
                _viewModel.SelectedSortOrderValue = enabledSortOrderValue.ConvertToEnum<ContentCollectionSearchOrder>().ConvertToInt().ToString();
            }
            else
            {
                // With no enabled sort orders, fall back to Alphabetical, which SortOrder also
                // uses for an empty value.
                _viewModel.SelectedSortOrderValue = ( ( int ) ContentCollectionSearchOrder.Alphabetical ).ToString();
            }
        }

        /// <summary>
        /// Configure the content for the block.
        /// </summary>
        private void ConfigureContent()
        {
            var grid = new Grid();

            // Start adding items to the content grid.
            var currentRow = 0;

            // Adding a grid definition row for the search header.
            if ( ViewModel.ConfigurationValues.ShowFullTextSearch || ViewModel.ConfigurationValues.ShowSort || ViewModel.ConfigurationValues.ShowFilters )
            {
                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

                grid.Add(
                    GetSearchHeader(),
                    row: currentRow
                );
                currentRow++;
            }

            // Adding a grid definition row for the grouped mode header.
            if ( ViewModel.ConfigurationValues.GroupResultsBySource )
            {
                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );

                grid.Add(
                    GetGroupedModeHeader(),
                    row: currentRow
                );

                // Add a gap row after the grouped mode header.
                grid.AddCssClass( "gap-row-16" );
                currentRow++;
            }
            else
            {
                // Add a gap row between the search header and the results collection.
                grid.AddCssClass( "gap-row-24" );
            }

            // Adding a grid definition row for the results collection.
            grid.RowDefinitions.Add( new RowDefinition( GridLength.Star ) );
            // The results always take the last, star-sized row, so they fill the remaining height.
            grid.Add(
                GetResultsCollection(),
                row: currentRow
            );

            Content = grid;
        }

        /// <summary>
        /// Loads the initial search results for the block.
        /// </summary>
        private async Task PerformInitialSearchAsync()
        {
            _viewModel.IsSearching = true;

            // The initial search takes the search token too, so a search started while it is
            // pending (such as grouped mode's load of the selected source) supersedes it instead
            // of both pages being added.
            var cancellationTokenSource = new CancellationTokenSource();
            _searchCancellationTokenSource = cancellationTokenSource;

            var response = await InvokeBlockActionAsync<SearchResponseBag>( "PerformInitialSearch" );

            if ( cancellationTokenSource.IsCancellationRequested )
            {
                return;
            }

            if ( response.Data == null || !response.IsSuccess )
            {
                _viewModel.IsSearching = false;
                await ToastHelper.ShowToastAsync( "An error occurred while searching." );
                return;
            }

            // The initial search has no source filter, so grouped mode may receive several sources
            // at once.
            ProcessResults( response.Data.ResultSources );

            _viewModel.HasSearched = true;
            _viewModel.IsSearching = false;

            UpdateLastItem();
        }

        /// <summary>
        /// Invokes the block action for searching for content.
        /// </summary>
        /// <param name="contentCollectionGuid">The content collection identifier to search.</param>
        private async Task SearchAsync( bool clearResults = true, Guid? contentCollectionGuid = null )
        {
            // Cancel any search still in flight before starting another. Its response is then
            // dropped at the post-await check in LoadSearchResultsAsync or PerformInitialSearchAsync,
            // so a superseded page can't be appended after the list is cleared.
            _searchCancellationTokenSource?.Cancel();

            // Begin a new cancellation token session to prevent stale requests from being processed.
            var newCancellationToken = new CancellationTokenSource();
            // This source replaces the field before any await. Only the newest search's token
            // stays uncancelled, and a later SearchAsync or a keystroke cancels this one.
            _searchCancellationTokenSource = newCancellationToken;

            if ( clearResults )
            {
                ClearSearchResults();
            }

            // Don't perform a search when there's no search term and IsSearchOnLoad is false.
            if ( !ViewModel.ConfigurationValues.SearchOnLoad && _viewModel.SearchTerm.IsNullOrWhiteSpace() )
            {
                ClearSearchResults();
                return;
            }

            // This is checked after any clear. With clearResults true, HasMore is reset and the
            // groups are emptied, so only a missing selected source stops a fresh search here.
            if ( !ResultsHasMore() )
            {
                return;
            }

            // A source-specific request skips the global HasMore flag, because grouped paging is
            // tracked per group on SearchResultItemBindableGroup.HasMore.
            if ( !contentCollectionGuid.HasValue && !_viewModel.HasMore )
            {
                return;
            }

            try
            {
                await LoadSearchResultsAsync( contentCollectionGuid, newCancellationToken.Token );
            }
            catch ( OperationCanceledException )
            {
                _viewModel.IsSearching = false;
                return;
            }
        }

        /// <summary>
        /// Whether or not the results (group or individual) have reached the end.
        /// </summary>
        private bool ResultsHasMore()
        {
            if ( ViewModel.ConfigurationValues.GroupResultsBySource )
            {
                var selectedSource = _viewModel.SelectedSourceGuid;

                if ( selectedSource == null )
                {
                    return false;
                }

                var existingGroup = _viewModel.GroupedResultItems
                    .Any( g => g.SourceGuid == selectedSource );

                if ( existingGroup )
                {
                    var group = _viewModel.GroupedResultItems
                        .FirstOrDefault( g => g.SourceGuid == selectedSource );

                    // If the selected group already has reached the end,
                    // don't load more results.
                    if ( !group.HasMore )
                    {
                        return false;
                    }
                }
            }
            else if ( !_viewModel.HasMore )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads search results asynchronously.
        /// </summary>
        /// <param name="contentCollectionGuid">The content collection GUID.</param>
        /// <param name="token">The cancellation token.</param>
        /// <exception cref="OperationCanceledException"></exception>
        private async Task LoadSearchResultsAsync( Guid? contentCollectionGuid, CancellationToken token = default )
        {
            token.ThrowIfCancellationRequested();

            _viewModel.IsSearching = true;

            // Determine the offset for the search request.
            var offset = !ViewModel.ConfigurationValues.GroupResultsBySource
                ? _viewModel.TotalResultCount
                : _viewModel.GroupedResultItems.FirstOrDefault( g => g.SourceGuid == ( contentCollectionGuid ?? _viewModel.SelectedSourceGuid ) )?.Count ?? 0;

            var request = new SearchRequestBag
            {
                Text = _viewModel.SearchTerm,
                Order = _viewModel.SortOrder,
                Filters = _viewModel.SelectedFilterValues ?? new Dictionary<string, string>(),
                Offset = offset,
                SourceGuid = contentCollectionGuid ?? _viewModel.SelectedSourceGuid
            };

            var response = await InvokeBlockActionAsync<SearchResponseBag>( "Search", new Dictionary<string, object>
            {
                ["query"] = request
            }, token );

            // Check again after the network call. A search or keystroke that arrived while the
            // request was pending has cancelled this token, and the stale results must not be
            // merged into the new state.
            token.ThrowIfCancellationRequested();

            if ( response.Data == null || !response.IsSuccess )
            {
                _viewModel.IsSearching = false;
                await ToastHelper.ShowToastAsync( "An error occurred while searching." );
                return;
            }

            ProcessResults( response.Data.ResultSources );

            _viewModel.HasSearched = true;
            _viewModel.IsSearching = false;

            UpdateLastItem();
        }

        /// <summary>
        /// Adds new results to the existing results.
        /// </summary>
        /// <param name="resultSources">The results.</param>
        private void ProcessResults( List<SearchResultSourceBag> resultSources )
        {
            // Adds the results to the appropriate groups if grouping by source is configured.
            if ( ViewModel.ConfigurationValues.GroupResultsBySource )
            {
                // Work on a copy and assign it back, so the setter raises change notifications for
                // HasItems, counts and DisplayedGroupItems. Mutating the existing list in place
                // would not notify bindings.
                var newGroupedItems = _viewModel.GroupedResultItems.ToList();

                foreach ( var resultSource in resultSources )
                {
                    // If there's an existing group section for this plugin,
                    // add to that.
                    var group = newGroupedItems.FirstOrDefault( g => g.SourceGuid == resultSource.SourceGuid );

                    if ( group == null )
                    {
                        group = new SearchResultItemBindableGroup
                        {
                            SourceGuid = resultSource.SourceGuid,
                            Template = resultSource.Template
                        };

                        newGroupedItems.Add( group );
                    }

                    // Overwritten on every page, so the group's "Show More" reflects only the
                    // server's latest answer for that source.
                    group.HasMore = resultSource.HasMore;

                    foreach ( var result in resultSource.Results )
                    {
                        group.Add( new SearchResultItemBindable( BindingContext )
                        {
                            Template = result
                        } );
                    }
                }

                // Remove templates with no results.
                newGroupedItems.RemoveAll( g => g.Count == 0 );

                _viewModel.GroupedResultItems = newGroupedItems;
            }
            else
            {
                var hasMore = false;
                var newResults = new List<SearchResultItemBindable>();

                foreach ( var resultSource in resultSources )
                {
                    foreach ( var result in resultSource.Results )
                    {
                        newResults.Add( new SearchResultItemBindable( BindingContext )
                        {
                            Template = result
                        } );
                    }

                    // Once any source reports more results, the flag stays true. The merged list
                    // keeps paging while at least one source has more.
                    if ( !hasMore )
                    {
                        hasMore = resultSource.HasMore;
                    }
                }

                _viewModel.HasMore = hasMore;
                var existingResults = _viewModel.IndividualResultItems;

                // A new list instance is required. Assigning the same reference would not raise
                // the property-changed events the CollectionView binding relies on.
                _viewModel.IndividualResultItems = [.. existingResults, .. newResults];
            }
        }

        /// <summary>
        /// Updates the IsLastItem property of the last item in the collection.
        /// </summary>
        private void UpdateLastItem()
        {
            // Only one item per list, or per group, has IsLastItem true. Earlier flags are cleared
            // first because appended pages move the end of the list.
            if ( _viewModel.IndividualResultItems?.Count > 0 )
            {
                foreach ( var item in _viewModel.IndividualResultItems )
                {
                    item.IsLastItem = false;
                }

                _viewModel.IndividualResultItems.Last().IsLastItem = true;
            }
            else if (_viewModel.GroupedResultItems?.Count > 0 ) 
            {
                foreach ( var group in _viewModel.GroupedResultItems )
                {
                    // Guard for empty groups, since Last() throws on an empty sequence.
                    if ( group.Count == 0 )
                    {
                        continue;
                    }

                    foreach ( var item in group )
                    {
                        item.IsLastItem = false;
                    }

                    group.Last().IsLastItem = true;

                }
            }
        }

        /// <summary>
        /// Clears the current results from the block.
        /// </summary>
        private void ClearSearchResults()
        {
            _viewModel.HasMore = true;
            _viewModel.IndividualResultItems = [];
            _viewModel.GroupedResultItems = [];
        }

        /// <summary>
        /// Gets the <see cref="IView"/> representing the search header.
        /// </summary>
        private IView GetSearchHeader()
        {
            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            }.AddCssClass( "gap-column-16" );

            if ( ViewModel.ConfigurationValues.ShowFullTextSearch )
            {
                var searchField = new SearchFieldView
                {
                    SearchCommand = new AsyncCommand( () => SearchAsync() ),
                    AutoFocusKeyboard = true,
                    StoppedTypingBehaviorThreshold = 300
                };

                searchField.SetBinding( SearchFieldView.CurrentSearchTermProperty, new Binding( nameof( InternalViewModel.SearchTerm ), BindingMode.TwoWay, source: _viewModel ) );
                // Each keystroke cancels a pending search, so results for an older term never
                // replace newer ones.
                searchField.SearchTermChanged += SearchFieldView_SearchTermChanged;

                // Kept so scrolling the results can close the keyboard.
                _keyboardDismissAction = searchField.HideKeyboard;

                var searchFieldBorder = new StyledBorderView
                {
                    Content = searchField
                }
                .StyleDefaultCard()
                .Height( 48 )
                .Padding( 0 );

                headerGrid.Add(
                    searchFieldBorder,
                    column: 0
                );
            }

            // The sort action appears only with two or more orders, since one order leaves nothing
            // to choose.
            var displayingSortOption = ViewModel.ConfigurationValues.ShowSort && ViewModel.ConfigurationValues.EnabledSortOrders.Count > 1;
            var displayingFilters = ViewModel.ConfigurationValues.ShowFilters && ViewModel.ConfigurationValues.Filters.Any();

            if ( displayingSortOption || displayingFilters )
            {
                headerGrid.Add(
                    GetContextMenuIcon(),
                    column: 1
                );
            }

            return headerGrid;
        }

        /// <summary>
        /// Returns the context menu button.
        /// </summary>
        private IView GetContextMenuIcon()
        {
            var contextMenuButton = new ContextMenuButton
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                HeightRequest = 40,
                TintColor = AppState.Current.ColorPalette.TryGetValue( "interface-softest", out var colorHex )
                    ? colorHex.AsColor()
                    : Colors.White
            };

            if ( AppState.Current.ColorPalette.TryGetValue( "app-primary-strong", out var backgroundColor ) )
            {
                contextMenuButton.BackgroundColor = backgroundColor.AsColor();
            }
            else
            {
                if ( AppState.Current.ColorPalette.TryGetValue( "app-primary", out var fallbackBackgroundColor ) )
                {
                    contextMenuButton.BackgroundColor = fallbackBackgroundColor.AsColor();
                }
            }

            ContextMenu.SetShowMenuOnClick( contextMenuButton, true );
            ContextMenu.SetMenu( contextMenuButton, new DataTemplate( GetContextMenu ) );

            return contextMenuButton;
        }

        /// <summary>
        /// Handle the event when a the search field view's search term changes. If there's an
        /// existing search operation, cancel it.
        /// </summary>
        private void SearchFieldView_SearchTermChanged()
        {
            _searchCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Returns the <see cref="IView"/> for the collection of results.
        /// </summary>
        private IView GetResultsCollection()
        {
            var resultsCollection = new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            resultsCollection.Scrolled += CollectionView_Scrolled;

            if ( ViewModel.ConfigurationValues.GroupResultsBySource )
            {
                // Grouped mode always starts on the first configured source. The load is
                // dispatched so it runs after this view tree is built and assigned as Content.
                _viewModel.SelectedSourceGuid = ViewModel.ConfigurationValues.CollectionSources.FirstOrDefault()?.Guid;

                Dispatcher.Dispatch( async () =>
                {
                    await UpdateSelectedCollectionSource( _viewModel.SelectedSourceGuid );
                } );

                // Bound to DisplayedGroupItems, which shows only the selected source's items.
                // Other groups stay cached in GroupedResultItems.
                resultsCollection.SetBinding( ItemsView.ItemsSourceProperty, new Binding( nameof( InternalViewModel.DisplayedGroupItems ), BindingMode.OneWay, source: _viewModel ) );
            }
            else
            {
                resultsCollection.SetBinding( ItemsView.ItemsSourceProperty, new Binding( nameof( InternalViewModel.IndividualResultItems ), BindingMode.OneWay, source: _viewModel ) );
            }

            resultsCollection.ItemTemplate = new DataTemplate( GetResultItemView );
            // Start the next page when three items remain, so scrolling rarely reaches the end
            // before more results arrive.
            resultsCollection.RemainingItemsThreshold = 3;

            // False keeps the loaded items and appends the next page.
            resultsCollection.RemainingItemsThresholdReachedCommand = new AsyncCommand( () => SearchAsync( false ) );

            var containerGrid = new ContentView();
            // The no-results view replaces the list only when there are no items. While more pages
            // load, the existing list stays visible instead of flashing a spinner.
            containerGrid.SetBinding( ContentView.ContentProperty, new Binding( nameof( InternalViewModel.IsSearchingOrNoResults ), converter: new CustomValueConverter<bool, View>( isSearchingOrNoResults =>
            {
                if ( !_viewModel.HasItems && isSearchingOrNoResults )
                {
                    return GetNoResultsView();
                }

                // Returns the results collection.
                return resultsCollection;
            } ), source: _viewModel ) );

            var resultsContainerView = new StyledBorderView
            {
                Content = containerGrid
            };

            return resultsContainerView.StyleDefaultCard();
        }

        /// <summary>
        /// Handles the event when the collection is moved by the user.
        /// Dismisses the keyboard if it's open and visible.
        /// </summary>
        private void CollectionView_Scrolled( object sender, ItemsViewScrolledEventArgs e )
        {
            // Null when full-text search is hidden, in which case there is no keyboard to dismiss.
            _keyboardDismissAction?.Invoke();
        }

        /// <summary>
        /// Gets the <see cref="View"/> for the header that displays
        /// when the grouped mode is enabled.
        /// </summary>
        private View GetGroupedModeHeader()
        {
            GroupedModeHeaderViewModel GetHeaderViewBindingContext()
            {
                return new GroupedModeHeaderViewModel( BindingContext )
                {
                    Sources = ViewModel.ConfigurationValues.CollectionSources.Select( MobileContentSourceBindable.FromMobileContentSource ).ToList(),
                    UpdateSelectedSource = new AsyncCommand( async ( sourceGuid ) =>
                    {
                        await UpdateSelectedCollectionSource( sourceGuid as Guid? );
                    } ),
                    SelectedSourceGuid = _viewModel.SelectedSourceGuid
                };
            }

            // Without a template the header is an empty view, and _headerView stays null, so
            // source selection updates only the internal view model.
            if ( ViewModel.ConfigurationValues.GroupHeaderTemplate.IsNullOrWhiteSpace() )
            {
                return new ContentView();
            }

            var headerView = new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.GroupHeaderTemplate );
            headerView.BindingContext = GetHeaderViewBindingContext();

            _headerView = headerView;

            return headerView;
        }

        /// <summary>
        /// Updates the state of the block based on the selected source
        /// and performs a search for results if necessary.
        /// </summary>
        private async Task UpdateSelectedCollectionSource( Guid? sourceGuid )
        {
            // A null selection falls back to the first configured source. With no sources
            // configured, nothing is selected or searched.
            if ( sourceGuid == null )
            {
                sourceGuid = ViewModel.ConfigurationValues.CollectionSources.FirstOrDefault()?.Guid;
            }

            if ( sourceGuid == null )
            {
                return;
            }

            var newSourceGuidValue = sourceGuid.Value;

            // Keep the header's selection and each source's IsSelected in step, so the header
            // template can highlight the active source.
            if ( _headerView?.BindingContext is GroupedModeHeaderViewModel headerViewModel )
            {
                headerViewModel.SelectedSourceGuid = newSourceGuidValue;

                foreach ( var source in headerViewModel.Sources )
                {
                    source.IsSelected = ( source.Guid == newSourceGuidValue );
                }
            }

            _viewModel.SelectedSourceGuid = newSourceGuidValue;

            // Converted through text to a nullable Guid, matching the type the group lookup and
            // SearchAsync take.
            var sourceGuidValue = sourceGuid.ToStringSafe().AsGuidOrNull();

            // Only performs a search if there's no results for the final version
            // of the selected source. Initial searches don't have results for
            // all sources, so we need to load the results for the selected source
            // on load.
            if ( !_viewModel.GroupedResultItems.Any( g => g.SourceGuid == sourceGuidValue ) )
            {
                // Clearing drops every group, so only the newly selected source is loaded.
                await SearchAsync( true, sourceGuidValue );
            }
        }

        /// <summary>
        /// Gets the <see cref="View"/> that indicates 
        /// that no results were found or a search is in progress.
        /// </summary>
        private View GetNoResultsView()
        {
            if ( _viewModel.IsSearching )
            {
                return new IxroVo.Cms.ActivityIndicator
                {
                    VerticalOptions = LayoutOptions.Start
                };
            }

            if ( _viewModel.SearchTerm.IsNullOrWhiteSpace() )
            {
                if ( !_viewModel.HasSearched && ViewModel.ConfigurationValues.PreSearchTemplate.IsNotNullOrWhiteSpace() )
                {
                    return new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.PreSearchTemplate );
                }

                return new ContentView();
            }

            var containerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                },
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "gap-row-16" );

            var icon = new Icon
            {
                HorizontalOptions = LayoutOptions.Center,
                IconFamily = IconFamily.FontAwesomeSolid,
                IconClass = "fa fa-search",
                FontSize = 64
            }.AddCssClass( "text-interface-medium" );

            containerGrid.Add( icon, column: 0, row: 0 );

            // Create a container for a primary label and a secondary label.
            var searchTermLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
            }
            .AddCssClass( "text-interface-strongest")
            .AddCssClass( "body" )
            .AddCssClass( "bold" );

            searchTermLabel.SetBinding( Label.TextProperty, new Binding( nameof( InternalViewModel.SearchTerm ), converter: new CustomValueConverter<string, string>( s => $"No results for \"{s}\"" ), source: _viewModel ) );

            var labelContainer = new StackLayout
            {
                Children =
                {
                    searchTermLabel,

                new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "Check the spelling or try a new search."
                }
                .AddCssClass( "text-interface-strong" )
                .AddCssClass( "footnote" )
                }
            }.AddCssClass( "spacing-4" );

            containerGrid.Add( labelContainer, column: 0, row: 1 );

            return containerGrid;
        }

        /// <summary>
        /// Gets the result source group header.
        /// </summary>
        /// <returns></returns>
        private View GetResultSourceGroupHeader()
        {
            var contentView = new ContentView();

            // Load the template when the binding context changes,
            // so we can use the binding context to load the template.
            contentView.BindingContextChanged += ( sender, args ) =>
            {
                if ( sender is ContentView view && view.BindingContext is SearchResultItemBindableGroup group )
                {
                    // Template loading is posted to the main thread because BindingContextChanged
                    // can fire during recycling or layout, when changing content inline may not be
                    // allowed.
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        view.WrapAndLoadFromXaml( group.Template );
                    } );
                }
            };

            return contentView;
        }

        /// <summary>
        /// Gets the result source group footer.
        /// </summary>
        /// <returns></returns>
        private View GetResultSourceGroupFooter()
        {
            var showMoreBtn = new Button
            {
                Text = "Show More",
                Command = new AsyncCommand( () => SearchAsync( false ) )
            }.AddCssClass( "btn btn-primary" );

            showMoreBtn.SetBinding( VisualElement.IsVisibleProperty, nameof( SearchResultItemBindableGroup.HasMore ), BindingMode.OneWay );

            // A HeightRequest of -1 restores automatic sizing. Zero collapses the button when the
            // group has no more results.
            showMoreBtn.SetBinding( VisualElement.HeightRequestProperty, nameof( SearchResultItemBindableGroup.HasMore ), BindingMode.OneWay, converter: new CustomValueConverter<bool, double>( hasMore => hasMore ? -1 : 0 ) );

            // This replaces the command set in the initializer, so the click pages the group bound
            // to this footer rather than the general list.
            showMoreBtn.Command = new AsyncCommand( async () =>
            {
                if ( showMoreBtn.BindingContext is SearchResultItemBindableGroup group )
                {
                    await SearchAsync( false, group.SourceGuid );
                }
            }
            );

            return showMoreBtn;
        }

        /// <summary>
        /// Gets the view for a result item.
        /// </summary>
        private View GetResultItemView()
        {
            var contentView = new ContentView();

            // Load the template when the binding context changes,
            // so we can use the binding context to load the template.
            contentView.BindingContextChanged += ( sender, args ) =>
            {
                if ( sender is ContentView view && view.BindingContext is SearchResultItemBindable resultItem )
                {
                    // Same as the group header: the item template is loaded once the item is
                    // bound, and it is reloaded whenever the cell is reused for another item.
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        view.WrapAndLoadFromXaml( resultItem.Template );
                    } );
                }
            };

            return contentView;
        }

        /// <summary>
        /// Returns the context menu for the block.
        /// </summary>
        private Menu GetContextMenu()
        {
            // SF Symbol names only apply on iOS; other platforms show text-only actions.
            var shouldUseSystemIcons = DeviceInfo.Platform == DevicePlatform.iOS;
            var contextMenu = new Menu
            {
                Children =
                {
                    new MenuAction
                    {
                        Title = "Filter",
                        SystemIcon = shouldUseSystemIcons ? "line.horizontal.3.decrease.circle" : null,
                        Command = new AsyncCommand( ShowFiltersAsync ),
                        IsVisible = ViewModel.ConfigurationValues.ShowFilters && ViewModel.ConfigurationValues.Filters.Any()
                    },
                    new MenuAction
                    {
                        Title = "Sort",
                        SystemIcon = shouldUseSystemIcons ? "arrow.up.arrow.down" : null,
                        Command = new AsyncCommand( ShowSortAsync ),
                        IsVisible = ViewModel.ConfigurationValues.ShowSort && ViewModel.ConfigurationValues.EnabledSortOrders.Count > 1
                    },
                }
            };

            return contextMenu;
        }

        /// <summary>
        /// Displays the filter view coversheet.
        /// </summary>
        private async Task ShowFiltersAsync()
        {
            var filterPage = new ContentPage
            {
                Content = new ScrollView
                {
                    Content = GetFilterOptionsView()
                }
            };

            // Use the page's cover sheet command when available, otherwise build one for the
            // containing page.
            await ( ( BindingContext as PageViewModel )?.ShowCoverSheet as ShowCoverSheetCommand
                ?? new ShowCoverSheetCommand( this.GetXamPage() ) ).ExecuteAsync( new ShowCoverSheetParameters
                {
                    SheetTitle = "Filter",
                    Page = filterPage,
                    PrimaryActionButton = new Button
                    {
                        Command = new Command( () =>
                        {
                            // Update the selected filter values to the filter values selected in the coversheet.
                            _viewModel.SelectedFilterValues = _viewModel.TemporaryFilterValues;

                            Dispatcher.Dispatch( async () =>
                            {
                                // The view is only weakly held and may already be collected, in
                                // which case dismissal is skipped and the search still runs.
                                if ( _filterView.TryGetTarget( out var view ) )
                                {
                                    // When the filter view has a reference to the handler, the app will crash. So dismiss the
                                    // cover sheet and disconnect the handler.
                                    view.DismissClosestCoverSheetAsync();
                                    view.Handler?.DisconnectHandler();
                                    // Clear the reference so a later "Done" doesn't act on a view
                                    // that has been torn down.
                                    _filterView.SetTarget( null );
                                }

                                // The default clears results, so the filtered search starts from
                                // offset 0.
                                await SearchAsync();
                            } );
                        } ),
                        Text = "Done"
                    }
                } );
        }

        /// <summary>
        /// Displays the sort options view coversheet.
        /// </summary>
        /// <returns></returns>
        private async Task ShowSortAsync()
        {
            await ( ( BindingContext as PageViewModel )?.ShowCoverSheet as ShowCoverSheetCommand
                ?? new ShowCoverSheetCommand( this.GetXamPage() ) ).ExecuteAsync( new ShowCoverSheetParameters
                {
                    SheetTitle = "Sort",
                    Page = new ContentPage
                    {
                        Content = GetSortOptionsView()
                    },
                    PrimaryActionButton = null,
                    SecondaryActionButton = null
                } );
        }

        /// <summary>
        /// Returns the view for the filter options.
        /// </summary>
        /// <returns></returns>
        private View GetFilterOptionsView()
        {
            var stackLayout = new StackLayout()
                .AddCssClass( "p-12" )
                .AddCssClass( "spacing-16" );

            // Start with empty temporary filter values. These update when the filter options
            // are changed, so the selected filters stay as they were if the user clicks cancel.
            _viewModel.TemporaryFilterValues = [];

            // Button that resets the filters to their initial state.
            var clearFiltersButton = new Button
            {
                Text = "Clear Filters",
                HorizontalOptions = LayoutOptions.End
            }.AddCssClass( "p-0" )
            .AddCssClass( "btn" )
            .AddCssClass( "btn-link" );

            stackLayout.Add( clearFiltersButton );

            // List used to store filter views so we can reset them all when
            // the user clicks the clear filters button.
            var singleSelectViews = new List<View>();
            var multiSelectViews = new List<View>();

            foreach ( var filter in ViewModel.ConfigurationValues.Filters )
            {
                var filterLayout = new StackLayout();

                if ( filter.HeaderMarkup.IsNotNullOrWhiteSpace() )
                {
                    filterLayout.Add( new ContentView().LoadFromXaml( filter.HeaderMarkup ) );
                }
                else
                {
                    filterLayout.Add( new Label
                    {
                        Text = filter.Label
                    }
                    .AddCssClass( "subheadline" )
                    .AddCssClass( "bold" )
                    .AddCssClass( "text-interface-stronger" ) );
                }

                IRockField field;

                // Display a picker or a switch list depending on whether the filter allows multiple selection.
                if ( filter.IsMultipleSelection )
                {
                    var switchList = new SwitchList();

                    foreach ( var item in filter.Items )
                    {
                        switchList.Options.Add( new Parameter
                        {
                            Name = item.Text,
                            Value = item.Value
                        } );
                    }

                    switchList.SelectedValuesChanged += ( sender, args ) =>
                    {
                        if ( sender is SwitchList switchList )
                        {
                            if ( switchList.SelectedValues.Any() )
                            {
                                // Multiple selections are sent as one comma-joined value under the
                                // filter's label. For example, "a" and "b" become "a,b".
                                _viewModel.TemporaryFilterValues.AddOrReplace( filter.Label, string.Join( ",", switchList.SelectedValues ) );
                            }
                            // Remove the filter from the filter values if the user has deselected all the options.
                            else
                            {
                                // An empty selection removes the key entirely, so the filter isn't
                                // sent with an empty value.
                                _viewModel.TemporaryFilterValues.Remove( filter.Label );
                            }
                        }
                    };

                    // If the filter is already selected, load the selected values.
                    if ( _viewModel.SelectedFilterValues.ContainsKey( filter.Label ) )
                    {
                        // Split on the same comma to restore the previous selection when the sheet
                        // is reopened.
                        switchList.SelectedValues = _viewModel.SelectedFilterValues[filter.Label].Split( ',' );
                    }

                    multiSelectViews.Add( switchList );
                    field = switchList;
                }
                else
                {
                    var picker = new IxroVo.Cms.Picker();

                    picker.SelectedIndexChanged += ( sender, args ) =>
                    {
                        if ( sender is IxroVo.Cms.Picker picker )
                        {
                            if ( picker.SelectedValue.IsNotNullOrWhiteSpace() )
                            {
                                _viewModel.TemporaryFilterValues.AddOrReplace( filter.Label, picker.SelectedValue );
                            }
                            else
                            {
                                // Choosing the blank item removes this filter.
                                _viewModel.TemporaryFilterValues.Remove( filter.Label );
                            }
                        }
                    };

                    // Ensure the "empty" selection is available so that the
                    // user can clear out the filter value.
                    picker.Items.Add( new PickerItem
                    {
                        Text = string.Empty,
                        Value = string.Empty
                    } );

                    foreach ( var item in filter.Items )
                    {
                        picker.Items.Add( new PickerItem
                        {
                            Text = item.Text,
                            Value = item.Value
                        } );
                    }

                    // If the filter is already selected, load the selected value.
                    if ( _viewModel.SelectedFilterValues.ContainsKey( filter.Label ) )
                    {
                        picker.SelectedValue = _viewModel.SelectedFilterValues[filter.Label];
                    }

                    singleSelectViews.Add( picker );
                    field = picker;
                }

                // Wrap the field in a field container.
                var fieldContainer = new FieldContainer();
                fieldContainer.Fields.Add( field );

                filterLayout.Add( fieldContainer );

                stackLayout.Add( filterLayout );
            }

            // Reset the filters to their initial state.
            clearFiltersButton.Command = new Command( () =>
            {
                // Clear the temporary filter values.
                _viewModel.TemporaryFilterValues.Clear();

                foreach ( var singleSelectView in singleSelectViews )
                {
                    if ( singleSelectView is IxroVo.Cms.Picker picker )
                    {
                        picker.SelectedValue = string.Empty;
                    }
                }

                foreach ( var multiSelectView in multiSelectViews )
                {
                    if ( multiSelectView is SwitchList switchList )
                    {
                        switchList.SelectedValues = [];
                    }
                }
            } );

            // Store a reference to the filter view so that we can access it
            // with the coversheet's buttons.
            _filterView = new WeakReference<View>( stackLayout );

            return stackLayout;
        }

        /// <summary>
        /// Returns the view for the sort options.
        /// </summary>
        /// <returns></returns>
        private View GetSortOptionsView()
        {
            var singleSelectList = new SingleSelectList();
            // Two-way binding means choosing an option sets SelectedSortOrderValue, which triggers
            // the dismiss and reload in InternalViewModel_PropertyChanged.
            singleSelectList.SetBinding( SingleSelectList.SelectedValueProperty, new Binding( nameof( InternalViewModel.SelectedSortOrderValue ), BindingMode.TwoWay, source: _viewModel ) );
            foreach ( var enabledSortOrder in ViewModel.ConfigurationValues.EnabledSortOrders )
            {
                // Display the trending term for the trending sort option.
                var sortOptionDisplayText = enabledSortOrder == ContentCollectionSearchOrder.Trending.ToString()
                    ? ( ViewModel.ConfigurationValues.TrendingTerm.IsNotNullOrWhiteSpace() ? ViewModel.ConfigurationValues.TrendingTerm : "Trending" )
                    : enabledSortOrder;

                // Ensure the sort option is capitalized.
                var firstLetterUpperSortOptionDisplayText = sortOptionDisplayText.First().ToString().ToUpper();
                var restOfSortOptionDisplayText = sortOptionDisplayText[1..];

                sortOptionDisplayText = $"{firstLetterUpperSortOptionDisplayText}{restOfSortOptionDisplayText}";

                singleSelectList.Options.Add( new Parameter
                {
                    Name = sortOptionDisplayText,
                    Value = enabledSortOrder.ConvertToEnum<ContentCollectionSearchOrder>().ConvertToInt().ToString()
                } );
            }

            // Kept weakly so the selection handler can dismiss the sheet without holding it open.
            _sortOptionsView = new WeakReference<View>( singleSelectList );

            // Wrap the sort options in a FieldContainer so the caption and value are spaced correctly.
            var sortLayout = new FieldContainer().AddCssClass( "px-12" );
            sortLayout.Fields.Add( singleSelectList );

            return sortLayout;
        }
        #endregion

        #region Utility Classes

        /// <summary>
        /// An internal view model object that holds the data needed in
        /// the viewer.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets the search term.
            /// </summary>
            public string SearchTerm
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Gets or sets the individual result items.
            /// </summary>
            public List<SearchResultItemBindable> IndividualResultItems
            {
                get => GetValue<List<SearchResultItemBindable>>();
                set
                {
                    // Counts and empty-state flags derive from this list, so they are re-announced
                    // with it.
                    SetValue( value );
                    // These properties are only relavent to changes in the results.
                    OnPropertyChanged( nameof( HasItems ) );
                    OnPropertyChanged( nameof( TotalResultCount ) );
                    OnPropertyChanged( nameof( IsSearchingOrNoResults ) );
                }
            }

            /// <summary>
            /// Gets or sets the grouped result items.
            /// </summary>
            public List<SearchResultItemBindableGroup> GroupedResultItems
            {
                get => GetValue<List<SearchResultItemBindableGroup>>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( HasItems ) );
                    OnPropertyChanged( nameof( TotalResultCount ) );
                    OnPropertyChanged( nameof( IsSearchingOrNoResults ) );
                    // A property change message does not automatically propagate to the
                    // selected source group items.
                    OnPropertyChanged( nameof( DisplayedGroupItems ) );
                }
            }

            /// <summary>
            /// The selected source group items.
            /// </summary>
            public List<SearchResultItemBindable> DisplayedGroupItems
            {
                get
                {
                    var selectedGroup = GroupedResultItems
                        .Where( g => g.SourceGuid == SelectedSourceGuid )
                        .FirstOrDefault();

                    // A copy is returned, so every DisplayedGroupItems notification hands the
                    // CollectionView a new list. It is null when the selected source has no group
                    // yet.
                    return selectedGroup?.ToList();
                }
            }

            /// <summary>
            /// Gets the total result count from the result items.
            /// </summary>
            public int TotalResultCount
            {
                get
                {
                    // Grouped counts take precedence whenever GroupedResultItems has groups. The
                    // result is 0 when both lists are null.
                    return ( GroupedResultItems?.Count > 0
                        ? GetTotalGroupedItemCount()
                        : IndividualResultItems?.Count ) ?? 0;
                }
            }

            private int? GetTotalGroupedItemCount()
            {
                if ( GroupedResultItems == null )
                {
                    return null;
                }

                return GroupedResultItems.Sum( g => g.Count );
            }

            /// <summary>
            /// Whether or not there are result items/groups.
            /// </summary>
            public bool HasItems
            {
                get
                {
                    var hasIndividualItems = IndividualResultItems?.Count > 0;
                    var hasGroupedItems = GroupedResultItems?.Count > 0;

                    return hasIndividualItems || hasGroupedItems;
                }
            }

            /// <summary>
            /// Whether or not results are being loaded.
            /// </summary>
            public bool IsSearching
            {
                get => GetValue<bool>();
                set
                {
                    SetValue( value );
                    // IsSearchingOrNoResults depends on this, and the results container swaps
                    // views on it.
                    OnPropertyChanged( nameof( IsSearchingOrNoResults ) );
                }
            }

            /// <summary>
            /// Whether or not the results are being loaded or there are no results.
            /// </summary>
            public bool IsSearchingOrNoResults => IsSearching || !HasItems;

            /// <summary>
            /// Gets the sort order of the results.
            /// </summary>
            public ContentCollectionSearchOrder SortOrder
            {
                get
                {
                    // An unset value falls back to Alphabetical, matching InitializeViewModel's
                    // default.
                    return SelectedSortOrderValue.IsNotNullOrWhiteSpace()
                        ? SelectedSortOrderValue.ConvertToEnum<ContentCollectionSearchOrder>()
                        : ContentCollectionSearchOrder.Alphabetical;
                }
            }

            /// <summary>
            /// Gets or sets the selected sort order.
            /// </summary>
            public string SelectedSortOrderValue
            {
                get => GetValue<string>();
                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Whether or not there are more results.
            /// </summary>
            public bool HasMore
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Whether or not a search has been performed.
            /// </summary>
            public bool HasSearched
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            public Guid? SelectedSourceGuid
            {
                get => GetValue<Guid?>();
                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( DisplayedGroupItems ) );
                }
            }

            /// <summary>
            /// Initializes a new instance of <see cref="InternalViewModel"/>.
            /// </summary>
            public InternalViewModel()
            {
            }
            /// <summary>
            /// Filter value to be applied to the search.
            /// </summary>
            public Dictionary<string, string> SelectedFilterValues { get; set; } = [];

            /// <summary>
            /// Filters as they are currently set in the coversheet view but not yet submitted.
            /// </summary>
            public Dictionary<string, string> TemporaryFilterValues { get; set; } = [];
        }

        /// <summary>
        /// Represents a group of search results rendered with
        /// a different template.
        /// </summary>
        private class SearchResultItemBindableGroup : List<SearchResultItemBindable>
        {
            /// <summary>
            /// The source guid of the group.
            /// </summary>
            public Guid SourceGuid { get; set; }

            /// <summary>
            /// The templates used to render the group.
            /// </summary>
            public string Template { get; set; }

            /// <summary>
            /// Whether or not there are more results in the group to load.
            /// </summary>
            public bool HasMore { get; set; }
        }

        /// <summary>
        /// Represents a search result item that can be bound to
        /// using traditional bindings.
        /// </summary>
        private class SearchResultItemBindable : BindableObjectWrapper
        {
            private string _template;
            private bool _isLastItem;
            private bool _templateLoaded;

            /// <summary>
            /// Initializes a new instance of the <see cref="SearchResultItemBindable"/> class.
            /// </summary>
            public SearchResultItemBindable( object baseObject ) : base( baseObject )
            { }

            /// <summary>
            /// The XML template that will be rendered to display this item.
            /// </summary>
            public string Template
            {
                get
                {
                    return _template;
                }
                set
                {
                    OnPropertyChanging();

                    _template = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Whether or not this is the last item of the current grouping.
            /// </summary>
            public bool IsLastItem
            {
                get
                {
                    return _isLastItem;
                }
                set
                {
                    OnPropertyChanging();

                    _isLastItem = value;

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Whether this item's template was already loaded.
            /// </summary>
            public bool TemplateLoaded
            {
                get
                {
                    return _templateLoaded;
                }
                set
                {
                    OnPropertyChanging();

                    _templateLoaded = value;

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// View model for the grouped mode header of the content collection view.
        /// </summary>
        private class GroupedModeHeaderViewModel : BindableObjectWrapper
        {
            private Guid? _selectedSourceGuid;

            public List<MobileContentSourceBindable> Sources { get; set; } = [];

            public GroupedModeHeaderViewModel( object baseObject ) : base( baseObject )
            { }

            public ICommand UpdateSelectedSource { get; set; }

            public Guid? SelectedSourceGuid
            {
                get
                {
                    return _selectedSourceGuid;
                }
                set
                {
                    OnPropertyChanging();

                    _selectedSourceGuid = value;

                    OnPropertyChanged();
                }
            }

        }
        /// <summary>
        /// Represents a Bindable version of MobileContentSource.
        /// </summary>
        private class MobileContentSourceBindable : ViewModelBindableObject
        {
            public string Name { get; set; }

            public Guid Guid { get; set; }

            public bool IsSelected
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Returns a MobileContentSourceBindable instance from a MobileContentSource.
            /// </summary>
            /// <param name="source"></param>
            /// <returns></returns>
            public static MobileContentSourceBindable FromMobileContentSource( MobileContentSource source )
            {
                return new MobileContentSourceBindable
                {
                    Name = source.Name,
                    Guid = source.Guid
                };
            }
        }

        #endregion
    }
}
