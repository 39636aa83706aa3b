/*
 * Builds a search screen from a text box, an optional separator view and a paged result list, and
 * fetches pages from the server through the "Search" block action. A search starts from the return
 * key, from the stopped-typing behavior or from a search term in the page query string. Each
 * search gets a new cancellation source: editing the text cancels it, and every step of a load
 * checks it so that results from an old search are dropped. Loading and result state lives in
 * InternalViewModel, and the bindings react to its change notices. When the list is empty the
 * recent-history list appears instead; it is kept as JSON in a per-block user preference and is
 * capped at ten entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Core.Search;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.ExtensionMethods;
using IxroVo.Lava;
using IxroVo.ViewModels.Core;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using ActivityIndicator = Microsoft.Maui.Controls.ActivityIndicator;
using ItemsView = Microsoft.Maui.Controls.ItemsView;

namespace IxroVo.Blocks.Core
{
    /// <summary>
    /// The block is matched to its server block type by this GUID. It implements IAttachedListener
    /// so that the effect added in the constructor can report when the view is attached to a
    /// window.
    /// </summary>
    [BlockTypeGuid( "41174BEA-6567-430C-AAD4-A89A5CF70FB0" )]
    public class Search : BlockBase<Rock.Common.Mobile.Blocks.Core.Search.Configuration, IxroVo.ViewModels.Core.SearchViewModel>, IAttachedListener
    {
        /// <summary>
        /// Preference key under which this block's history list is stored as JSON, per block and
        /// per user.
        /// </summary>
        public static readonly string SearchHistoryBlockPreferenceKey = "search-history";

        #region Private UI Properties

        /// <summary>
        /// Set in GetSearchField; SearchAsync and the separator converter read its text, so the
        /// fields that follow are only usable after SetupContent has run.
        /// </summary>
        private TextBox _searchField;

        /// <summary>
        /// Outer view of the history list, created by GetHistoricalSearchResultView; SearchAsync
        /// hides it while a search term is present and shows it again when the term is empty.
        /// </summary>
        private View _historicalSearchResultsOuterLayout;

        /// <summary>
        /// Stays null unless separator content is configured.
        /// </summary>
        private View _resultsSeparatorContent;

        #endregion

        #region Protected Properties

        /// <summary>
        /// The view model used as the binding source for the UI.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// Gets the search command.
        /// </summary>
        /// <value>
        /// The search command.
        /// </value>
        protected AsyncCommand SearchCommand { get; }

        /// <summary>
        /// Gets the current search term that new results will be appended to.
        /// </summary>
        /// <value>
        /// The current search term.
        /// </value>
        protected string CurrentSearchTerm { get; private set; }

        /// <summary>
        /// Gets the number of results that have been loaded so far.
        /// </summary>
        /// <value>
        /// The result count.
        /// </value>
        protected int ResultCount { get; private set; }

        /// <summary>
        /// The page parameter keys used by this block
        /// </summary>
        private class PageParameterKey
        {
            /// <summary>
            /// The search term
            /// </summary>
            public const string Search = "search";
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Cancellation Token Source
        /// </summary>
        /// <value>
        /// Optional. Cancels a search method as soon as possible, so that the latest search result set is used instead.
        /// </value>
        private System.Threading.CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// Lock source for use in syncronization in search result iteration loop.
        /// </summary>
        /// <value>
        /// Lock source for use in syncronization in search result iteration loop.
        /// </value>
        private object _loadingSearchResultsLock = new object();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public Search()
        {
            // Lets the block take the remaining height, which the star row of the results
            // collection fills.
            Expands = true;

            // Every search runs on the main thread because SearchAsync reads the text box and
            // changes view visibility.
            SearchCommand = new AsyncCommand( async () =>
            {
                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    await SearchAsync();
                } );
            } );
            
            // These commands are placed on the block's view model, which item XAML is bound to
            // through BindingContext, so templates can reach them.
            ViewModel.AppendSearchHistory = new AsyncCommand( AppendSearchHistoryAsync );

            ViewModel.ShowDetail = new AsyncCommand<SearchResultItemViewModel>( ShowDetailAsync );

            ViewModel.DeleteFromSearchHistory = new AsyncCommand( DeleteFromSearchHistory );

            // Setting the view model first so it can be updated while response
            // is being returned.
            _viewModel = new InternalViewModel();

            // Create an effect that allows us to attach to the events of this view.
            Effects.Add( new OnAttachedListenerEffect() );
        }

        #endregion

        /// <summary>
        /// The UI must exist before the check below, because it reads _searchField, whose text may
        /// already hold the "search" query string value.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                SetupContent();
            } );

            // A term passed in the query string starts a search as soon as the block loads, with
            // no typing needed.
            if ( _searchField.Text.IsNotNullOrWhiteSpace() )
            {
                await SearchCommand.ExecuteAsync( null );
            }
        }

        /// <summary>
        /// Rows: the search field is always row 0, the separator takes row 1 only when configured,
        /// and the results take a final star row. With a separator there are three rows and the
        /// results go in row 2; without one there are two and the results go in row 1.
        /// </summary>
        private void SetupContent()
        {
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            }.AddCssClass( "search-layout gap-row-16" );

            layout.Add( GetSearchField(), 0, 0 );

            // SetupContent and GetSearchResultsSeparatorContent both check this setting, so
            // _resultsSeparatorContent is only created when it is set.
            if ( ViewModel.ConfigurationValues.ResultsSeparatorContent.IsNotNullOrWhiteSpace() )
            {
                layout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

                _resultsSeparatorContent = GetSearchResultsSeparatorContent();

                layout.Add( _resultsSeparatorContent, 0, 1 );
            }

            layout.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );

            // Count - 1 places the results in whichever row was added last, so the position
            // follows whether the separator row exists.
            layout.Add( GetResultsCollection(), 0, layout.RowDefinitions.Count - 1 );

            Content = layout;
        }

        /// <summary>
        /// Generates the view that contains the search field content based on the behavior configuration setting.
        /// </summary>
        private View GetSearchField()
        {
            // A bordered frame that holds the search icon and the text box, with a fixed height
            // and padding in legacy style mode.
            var layout = new StyledBorderView().AddCssClass( "search-frame h-48" ).StyleDefaultCard(false);

            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                layout.Padding = new Thickness( 20, 0 );

                layout.HeightRequest = 40;
                layout.MinimumHeightRequest = 40;
            }
            else
            {
                layout.Padding( 0 );
            }

            var fieldLayout = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "search-field-layout gap-column-16 px-16" );

            var searchIcon = new IxroVo.Cms.Icon
            {
                IconClass = "search",
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center
            }.AddCssClass( "search-icon text-interface-strong body" );

            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                searchIcon.AddCssClass( "text-gray-600" );
            }

            fieldLayout.Add( searchIcon, 0, 0 );

            // Falls back to "Search Individuals" when no placeholder text is configured.
            var searchFieldPlaceholderText = ViewModel.ConfigurationValues.SearchPlaceholderText.IsNotNullOrWhiteSpace() ? ViewModel.ConfigurationValues.SearchPlaceholderText : "Search Individuals";

            // The text box starts with the "search" query string value. The label is shown only
            // when ShowSearchLabel is set, and the keyboard follows the configured preferred
            // keyboard mode.
            _searchField = new IxroVo.Cms.TextBox
            {
                ReturnType = ReturnType.Search,
                ReturnCommand = new AsyncCommand( async ( param ) =>
                {
                    // With a positive stopped-typing threshold the behavior runs the search, so
                    // the return key only closes the keyboard. With zero or a negative threshold
                    // the return key runs the search itself.
                    if ( ViewModel.ConfigurationValues.StoppedTypingBehaviorThreshold > 0 )
                    {
                        await _searchField?.HideSoftInputAsync( CancellationToken.None );
                    }
                    else
                    {
                        await SearchCommand.ExecuteAsync( null );
                    }
                } ),
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                Placeholder = searchFieldPlaceholderText,
                Text = RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.Search ),
                IsTextPredictionEnabled = false,
                Label = ViewModel.ConfigurationValues.ShowSearchLabel ? ViewModel.ConfigurationValues.SearchLabelText : string.Empty,
                Keyboard = ViewModel.ConfigurationValues.PreferredKeyboardMode.ToKeyboard()
            };

            fieldLayout.Add( _searchField, 1, 0 );

            // Hooked before the behavior is added, so every edit cancels the running search even
            // while the behavior waits for typing to stop.
            _searchField.TextChanged += SearchField_TextChanged;

            // Any nonzero threshold adds the behavior, which runs SearchCommand once typing pauses
            // for that time. A minimum length of 0 means clearing the field also fires a search,
            // which then shows the history view again.
            if ( ViewModel.ConfigurationValues.StoppedTypingBehaviorThreshold != 0 )
            {
                _searchField.Behaviors.Add( new UserStoppedTypingBehavior
                {
                    Command = SearchCommand,
                    StoppedTypingTimeThreshold = ViewModel.ConfigurationValues.StoppedTypingBehaviorThreshold,
                    MinimumLengthThreshold = 0,
                } );
            }

            layout.Content = fieldLayout;

            return layout;
        }

        /// <summary>
        /// Swaps between two separator views: the results separator while items exist, items are
        /// loading or the field has text, and the history separator otherwise. A missing template
        /// falls back to an empty ContentView.
        /// </summary>
        private View GetSearchResultsSeparatorContent()
        {
            var layout = new ContentView().AddCssClass( "results-header" );

            View resultsSeparatorContent = new ContentView();
            View historicalResultsSeparatorContent = new ContentView();

            if ( ViewModel.ConfigurationValues.ResultsSeparatorContent.IsNotNullOrWhiteSpace() )
            {
                resultsSeparatorContent = new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.ResultsSeparatorContent );
            }
            
            if ( ViewModel.ConfigurationValues.HistoricalResultsSeparatorContent.IsNotNullOrWhiteSpace() )
            {
                historicalResultsSeparatorContent = new ContentView().WrapAndLoadFromXaml( ViewModel.ConfigurationValues.HistoricalResultsSeparatorContent );
            }
            

            // The converter runs only when HasItems changes, so the field text is read at that
            // moment and not every time it changes.
            layout.SetBinding( ContentView.ContentProperty, new Binding( nameof( InternalViewModel.HasItems ) )
            {
                Converter = new CustomValueConverter<bool, View>( ( b ) => b || _searchField.Text.IsNotNullOrWhiteSpace() ? resultsSeparatorContent : historicalResultsSeparatorContent ),
                Source = _viewModel
            } );

            return layout;
        }

        /// <summary>
        /// Turns a loading flag into a row height: rowHeight while the chosen flag is true, zero
        /// otherwise. A single flag is used, picked by initialLoad.
        /// </summary>
        private MultiBinding GetIsLoadingBindable( bool initialLoad, int rowHeight )
        {
            var initialLoadDataBinding = new Binding( nameof( InternalViewModel.InitialLoad ), source: _viewModel );
            var additionalLoadDataBinding = new Binding( nameof( InternalViewModel.AdditionalLoad ), source: _viewModel );

            return new MultiBinding
            {
                Bindings = new Collection<BindingBase>
                {
                    initialLoad ? initialLoadDataBinding : additionalLoadDataBinding
                },
                Converter = new AllTrueMultiConverter
                {
                    TrueValue = new GridLength( rowHeight ),
                    FalseValue = new GridLength( 0 )
                }
            };
        }

        /// <summary>
        /// A spinner for one of the two loading rows; its visibility follows InitialLoad or
        /// AdditionalLoad, matching the row height bound in GetIsLoadingBindable.
        /// </summary>
        private View GetActivityIndicatorView( bool initialLoad )
        {
            var indicator = new ActivityIndicator
            {
                HeightRequest = 24,
                IsRunning = true
            }.AddCssClass( "search-loading-indicator" );

            // The "loading-more" class lets the lower, paging spinner be styled apart from the
            // initial-load spinner.
            if ( !initialLoad )
            {
                indicator.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( InternalViewModel.AdditionalLoad ), source: _viewModel ) );

                indicator.AddCssClass( "loading-more" );
            }
            else
            {
                indicator.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( InternalViewModel.InitialLoad ), source: _viewModel ) );
            }

            indicator.Color = AppState.Current.AppearanceSettings.ActivityIndicatorColor.AsColorOrDefault();

            return indicator;
        }


        /// <summary>
        /// Generates the view that contains the search results.
        /// </summary>
        private View GetResultsCollection()
        {
            // Both loading rows start at height 0 and grow to 36 only while their flag is set, so
            // the spinners take no space when idle.
            var initialLoad = this.GetIsLoadingBindable( true, 36 );
            var initialLoadRowDefinition = new RowDefinition( 0 );
            initialLoadRowDefinition.SetBinding( RowDefinition.HeightProperty, initialLoad );

            var additionalLoad = this.GetIsLoadingBindable( false, 36 );
            var additionalLoadRowDefinition = new RowDefinition( 0 );
            additionalLoadRowDefinition.SetBinding( RowDefinition.HeightProperty, additionalLoad );

            // Row 0 holds the initial-load spinner, row 1 the results list, and row 2 the spinner
            // shown while more results load.
            var layout = new Grid
            {
                RowDefinitions =
                {
                    initialLoadRowDefinition,
                    new RowDefinition(),
                    additionalLoadRowDefinition
                }
            }.AddCssClass( "results-collection-layout" );

            layout.Add( GetActivityIndicatorView( true ), 0, 0 );

            layout.Add( GetActivityIndicatorView( false ), 0, 2 );

            // Each item's view is built from that item's own XAML. With a RemainingItemsThreshold
            // of 1, ShowMoreAsync runs when the list scrolls to within one item of the end. The
            // history view serves as EmptyView, so it appears whenever SearchItems is empty.
            var collectionView = new CollectionView
            {
                ItemTemplate = new DataTemplate( () => GetSearchResultItemView() ),
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.Fill,
                RemainingItemsThreshold = 1,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                RemainingItemsThresholdReachedCommand = new AsyncCommand( ShowMoreAsync ),
                EmptyView = GetHistoricalSearchResultView()
            }.AddCssClass( "results-layout-inner" );

            // Bound to the collection instance; ClearSearchResults and LoadSearchResultsAsync
            // change its contents in place instead of replacing it.
            collectionView.SetBinding( ItemsView.ItemsSourceProperty, new Binding( nameof( InternalViewModel.SearchItems ), source: _viewModel ) );

            layout.Add( collectionView, 0, 1 );

            return new StyledBorderView
            {
                Content = layout,
                VerticalOptions = LayoutOptions.Fill
            }.AddCssClass( "results-layout" ).StyleDefaultCard(false);
        }

        #region Events

        /// <summary>
        /// Clearing the field clears the results at once. Any edit cancels the current search so a
        /// late response can't add stale items; a new search comes from the behavior or the return
        /// key.
        /// </summary>
        private void SearchField_TextChanged( object sender, TextChangedEventArgs e )
        {
            if ( ( sender as TextBox ).Text.IsNullOrWhiteSpace() )
            {
                ClearSearchResults();
            }

            // Until SearchAsync replaces _cts, ShowMoreAsync passes this cancelled token and its
            // load stops right away.
            _cts?.Cancel();
        }

        #endregion

        /// <summary>
        /// Resets the list and every loading flag; it holds the same lock as the insert loop in
        /// LoadSearchResultsAsync so a clear does not interleave with adding a page.
        /// </summary>
        private void ClearSearchResults()
        {
            lock ( _loadingSearchResultsLock )
            {
                _viewModel.SearchItems.Clear();
                _viewModel.HasMore = false;
                _viewModel.InitialLoad = false;
                _viewModel.AdditionalLoad = false;
            }
        }

        /// <summary>
        /// Add tap gesture to content when configured for selection
        /// </summary>
        /// <param name="view"></param>
        /// <param name="itemViewModel"></param>
        private void ConfigureDetailAction( View view, SearchResultItemViewModel itemViewModel )
        {
            // Nothing is made tappable when no navigation action is configured or its type is
            // None.
            var detailNavigationAction = ViewModel.ConfigurationValues.DetailNavigationAction;

            if ( detailNavigationAction == null || detailNavigationAction.Type == Rock.Common.Mobile.Enums.MobileNavigationActionType.None )
            {
                return;
            }

            // The item needs both a Guid and a DetailKey, because ShowDetailAsync passes the Guid
            // as the value of the DetailKey page parameter.
            if ( !itemViewModel.Guid.HasValue || itemViewModel.DetailKey.IsNullOrWhiteSpace() )
            {
                return;
            }
            
            // Tapping runs ShowDetail with the item's view model as the parameter.
            var tapGesture = new TapGestureRecognizer
            {
                Command = ViewModel.ShowDetail,
                CommandParameter = itemViewModel
            };

            view.GestureRecognizers.Add( tapGesture );
        }

        #region Public Methods

        /// <summary>
        /// Fetches one page for searchTerm starting at offset, adds it to SearchItems on the main
        /// thread, and moves ResultCount forward. Cancellation is checked before the request, after
        /// it and again on the main thread, and OperationCanceledException is left for the caller
        /// to catch. The early return checks CurrentSearchTerm rather than the searchTerm argument.
        /// </summary>
        protected async Task LoadSearchResultsAsync( string searchTerm, int offset, CancellationToken token = default( CancellationToken ) )
        {
            // Throw an exception if the cancel button is clicked.
            // This is caught in the typing behavior.
            token.ThrowIfCancellationRequested();

            // Skip loading if there is no search term.
            if ( CurrentSearchTerm.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Raises change notices for HasItems and the derived loading flags, so the separator
            // switches to the results view as soon as loading starts.
            _viewModel.IsLoadingItems = true;

            // Parameters to send to the server.
            var parameters = new Dictionary<string, object> {
                { "searchTerm", searchTerm },
                { "offset", offset }
            };

            // Query the server for more data.
            var searchResult = await InvokeBlockActionAsync<SearchResultViewModel>( "Search", parameters, token );

            // Throw an exception if the cancel button is clicked.
            // This is caught in the typing behavior.
            token.ThrowIfCancellationRequested();

            // A failed call or a success with no data both go to the error alert below.
            if ( searchResult.IsSuccess && searchResult.Data != null )
            {
                // The token is checked again here because the user may have edited the text while
                // this update waited for the main thread.
                await MainThread.InvokeOnMainThreadAsync( () =>
                {
                    if ( token.IsCancellationRequested )
                    {
                        // Skip updating the screen.
                        return;
                    }

                    // Lock other threads until we're done inserting
                    // into the collection.
                    lock ( _loadingSearchResultsLock )
                    {
                        // Set source on new SearchItems on result
                        foreach ( var item in searchResult.Data.Results )
                        {
                            _viewModel.SearchItems.Add( item );
                        }
                    }

                    // Check if there are further results available.
                    _viewModel.HasMore = searchResult.Data.HasMore;

                    // Loading UI false.
                    _viewModel.IsLoadingItems = false;

                } );

                // The next page's offset is the number of items loaded so far. After a first page
                // of 20 items ResultCount is 20, so ShowMoreAsync asks for offset 20.
                ResultCount += searchResult.Data.Results.Count;
            }
            else
            {
                // Uses the server's message when there is one, otherwise a generic message.
                var errorMessage = searchResult.ErrorMessage ?? "Unknown error encountered while searching.";

                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    await this.GetXamPage().DisplayAlert( "Error", errorMessage, "OK" );
                } );
            }
        }

        /// <summary>
        /// Builds the history list shown as the results EmptyView, fills it from preferences and
        /// keeps the outer view so SearchAsync can toggle it.
        /// </summary>
        private View GetHistoricalSearchResultView()
        {
            var layout = new StackLayout
            {
                Spacing = 0
            }.AddCssClass( "results-layout-inner" );

            // The setter sorts entries newest first before the list is bound.
            _viewModel.HistoricSearchItems = GetSearchHistory();

            layout.SetBinding( BindableLayout.ItemsSourceProperty, new Binding( nameof( InternalViewModel.HistoricSearchItems ), source: _viewModel ) );

            // The first and middle entries get a divider below them; a single entry or the last
            // entry does not, because those templates pass isLast as true.
            BindableLayout.SetItemTemplateSelector(
                layout,
                new IndexTemplateSelector
                {
                    FirstItemTemplate = new DataTemplate( () => GetHistoricSearchResultItemView( false ) ),
                    ItemTemplate = new DataTemplate( () => GetHistoricSearchResultItemView( false ) ),
                    SingleItemTemplate = new DataTemplate( () => GetHistoricSearchResultItemView( true ) ),
                    LastItemTemplate = new DataTemplate( () => GetHistoricSearchResultItemView( true ) )
                }
            );

            this._historicalSearchResultsOuterLayout = new StyledBorderView
            {
                Content = layout,
                VerticalOptions = LayoutOptions.Fill
            }.AddCssClass( "results-layout" );

            return this._historicalSearchResultsOuterLayout;
        }

        /// <summary>
        /// The item view starts empty and is filled once the list assigns an item, since each
        /// result carries its own XAML.
        /// </summary>
        private View GetSearchResultItemView()
        {
            var itemView = new ContentView();

            itemView.BindingContextChanged += ( object sender, EventArgs args ) =>
            {
                if ( sender is ContentView view && view.BindingContext is SearchResultItemViewModel itemViewModel )
                {
                    // Building the view is posted to the main thread, so the content appears a
                    // moment after the binding context changes.
                    MainThread.BeginInvokeOnMainThread( () =>
                    {
                        view.Content = GetSearchResultItemViewFromXaml( itemViewModel );
                    } );
                }
            };

            return itemView;
        }

        /// <summary>
        /// Wraps one history entry, plus a divider when isLast is false and legacy style mode is
        /// off.
        /// </summary>
        private View GetHistoricSearchResultItemView( bool isLast )
        {
            var itemView = new ContentView();

            itemView.BindingContextChanged += ( object sender, EventArgs args ) =>
            {
                if ( sender is ContentView content && content.BindingContext is HistoricalSearchItem itemViewModel )
                {
                    // Built at once on the current thread, unlike search result items.
                    content.Content = HistoricalSearchItemXamlConverter( itemViewModel );
                }
            };

            var verticalStackLayout = new VerticalStackLayout {
               itemView
            };

            if ( !ApplicationDetails.UseLegacyStyleMode() && !isLast )
            {
                verticalStackLayout.Add( new Divider().AddCssClass( "my-8" ) );
            }

            return verticalStackLayout;
        }

        /// <summary>
        /// Loads the item's Content XAML, makes it tappable and, outside legacy style mode, adds a
        /// divider below it that hides on the last item.
        /// </summary>
        private View GetSearchResultItemViewFromXaml( SearchResultItemViewModel viewModel )
        {
            var view = new ContentView().WrapAndLoadFromXaml( viewModel.Content );

            ConfigureDetailAction( view, viewModel );

            // Bindings in the item XAML resolve against the block's binding context, not against
            // the item view model.
            view.BindingContext = BindingContext;

            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                var divider = new Divider().AddCssClass( "my-8" );
                // Visible unless this item's Guid equals LastItem. LastItem is announced on each
                // collection change, so when a new page arrives the divider of the previous last
                // item reappears.
                divider.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof(InternalViewModel.LastItem), mode: BindingMode.OneWay, source: _viewModel, converter: new CustomValueConverter<Guid?, bool>( ( g ) => viewModel.Guid != g ) ) );
                
                var viewWrapper = new VerticalStackLayout
                {
                    view,
                    divider
                };

                ConfigureDetailAction( viewWrapper, viewModel );

                return viewWrapper;
            }

            return view;
        }

        /// <summary>
        /// Renders one history entry: its stored values and its Guid become merge fields in the
        /// configured history item template, and the resolved XAML is loaded into a view.
        /// </summary>
        private View HistoricalSearchItemXamlConverter( HistoricalSearchItem historicalSearchItem )
        {
            var mergeFields = LavaHelper.GetCommonMergeFields();
            var xaml = ViewModel.ConfigurationValues.HistoricalResultItemTemplate;

            foreach ( var parameter in historicalSearchItem.Values )
            {
                // Each stored value is added as a merge field under its own name.
                mergeFields.Add( parameter.Name, parameter.Value );
            }

            // AddOrReplace makes the entry's Guid win over a stored value or common field that is
            // also named "Guid".
            mergeFields.AddOrReplace( "Guid", historicalSearchItem.Guid );

            xaml = xaml.ResolveMergeFields( mergeFields );

            var v = new ContentView().WrapAndLoadFromXaml( xaml );

            // A temporary item view model carries the Guid and DetailKey, so history entries
            // follow the same tap rules as search results.
            ConfigureDetailAction( v, new SearchResultItemViewModel
            {
                Guid = historicalSearchItem.Guid,
                DetailKey = historicalSearchItem.DetailKey
            } );

            // Like search result items, the view binds to the block's binding context.
            v.BindingContext = BindingContext;

            return v;
        }

        /// <summary>
        /// Removes the history entry whose Guid matches the parameter, saves the shortened list and
        /// shows it. A parameter that isn't a Guid, or a Guid that isn't in the history, changes
        /// nothing.
        /// </summary>
        private async Task DeleteFromSearchHistory( object parameter )
        {
            // The parameter is turned into a string first, so it can be either a Guid or its text
            // form.
            var entityGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( entityGuid == null )
            {
                return;
            }

            // The list is read again from preferences rather than from the view model, so the
            // saved copy is the one changed.
            var searchHistory = GetSearchHistory();

            var itemToDelete = searchHistory.FirstOrDefault( i => i.Guid == entityGuid );

            if ( itemToDelete == null )
            {
                return;
            }

            searchHistory.Remove( itemToDelete );
            
            await PreferencesHelper.SetBlockUserPreferenceAsync( Block.Guid, SearchHistoryBlockPreferenceKey, searchHistory.ToJson() );

            _viewModel.HistoricSearchItems = searchHistory;
        }

        /// <summary>
        /// Returns the saved history, or a new empty list when nothing is stored or the JSON can't
        /// be read into the list type.
        /// </summary>
        private List<HistoricalSearchItem> GetSearchHistory()
        {
            return PreferencesHelper.GetBlockUserPreference( Block.Guid, SearchHistoryBlockPreferenceKey ).FromJsonOrNull<List<HistoricalSearchItem>>() ?? new List<HistoricalSearchItem>();
        }


        /// <summary>
        /// Moves an entry to the end of the saved history, adding it if new, then trims the list to
        /// the latest ten and saves it. Parameters of any other type are ignored.
        /// </summary>
        private async Task AppendSearchHistoryAsync( object parameter )
        {
            if ( parameter is AppendToSearchHistoryParameters parameters )
            {
                var searchHistory = GetSearchHistory();

                // An earlier entry with the same Guid is removed so each Guid appears once and the
                // new copy gets the current time.
                var existingSearchHistory = searchHistory.FirstOrDefault( i => i.Guid == parameters.Guid );

                if ( existingSearchHistory != null )
                {
                    searchHistory.Remove( existingSearchHistory );
                }
                
                // Built fresh, so values from the old entry are not kept; only this call's
                // parameters are stored.
                existingSearchHistory = new HistoricalSearchItem {
                    Guid = parameters.Guid,
                    DetailKey = parameters.DetailKey,
                    SearchedDateTime = RockDateTime.Now
                };

                foreach ( var searchParameter in parameters.Parameters )
                {
                    existingSearchHistory.Values.Add( searchParameter );
                }

                // New entries go at the end, so the newest ones are last in the saved order.
                searchHistory.Add( existingSearchHistory );

                // Make sure the search history does not grow too large
                const int maxLimit = 10;

                // Skip drops the oldest entries at the front. With 11 entries Skip(1) keeps the
                // last 10; with exactly 10, Skip(0) keeps all of them.
                if ( searchHistory.Count >= maxLimit )
                {
                    // Save only the latest ones starting from the end.
                    searchHistory = searchHistory.Skip( Math.Max( 0, searchHistory.Count() - maxLimit ) ).Take( maxLimit ).ToList();
                }

                // Saved before the view model is updated; the view model setter then sorts newest
                // first for display.
                await PreferencesHelper.SetBlockUserPreferenceAsync( Block.Guid, SearchHistoryBlockPreferenceKey, searchHistory.ToJson() );

                _viewModel.HistoricSearchItems = searchHistory;
            }
        }

        /// <summary>
        /// Loads the query results.
        /// </summary>
        private async Task SearchAsync()
        {
            // Cancel any existing search first.
            _cts?.Cancel();

            // The old source is cancelled first so its in-flight load and any page request still
            // using its token stop before this search starts.
            var cts = new CancellationTokenSource();

            _cts = cts;

            // Recorded once, so later pages in ShowMoreAsync use the term from this search even if
            // the text has changed since.
            CurrentSearchTerm = _searchField.Text;

            ResultCount = 0;

            // Paging starts over: ResultCount is zero and the list is empty before the first page
            // loads.
            ClearSearchResults();

            // A non-empty term hides the history view and loads the first page; an empty term only
            // shows the history view again.
            if ( CurrentSearchTerm.IsNotNullOrWhiteSpace() && CurrentSearchTerm.Length > 0)
            {
                // The history view is also the EmptyView, so it is hidden here so it doesn't show
                // while the first page loads.
                _historicalSearchResultsOuterLayout.IsVisible = false;

                try
                {
                    // Load new results as the user scrolls.
                    _viewModel.InitialLoad = true;

                    await LoadSearchResultsAsync( CurrentSearchTerm, ResultCount, cts.Token );

                    _viewModel.InitialLoad = false;

                } catch ( OperationCanceledException ) { }
            } else
            {
                // Lets HasItems fall back to false so the separator can switch to the history
                // version.
                _viewModel.IsLoadingItems = false;

                _historicalSearchResultsOuterLayout.IsVisible = true;
            }
        }

        /// <summary>
        /// Loads the next set of results.
        /// </summary>
        /// <returns></returns>
        private async Task ShowMoreAsync()
        {
            // Skip loading if there are no more results to load.
            if ( !_viewModel.HasMore || !_viewModel.SearchItems.Any() )
            {
                return;
            }

            // Load new results as the user scrolls.
            _viewModel.AdditionalLoad = true;

            // The current search's token is passed, so a new search or an edit drops this page
            // instead of appending it to the new results.
            try
            {
                // Uses the current search's token, so text edits or a new search cancel this page
                // rather than let it be added to the wrong results.
                await LoadSearchResultsAsync( CurrentSearchTerm, ResultCount, _cts.Token );
            }
            catch ( OperationCanceledException ) { }

            // Reset after either outcome, including cancellation, so the paging spinner row
            // collapses.
            _viewModel.AdditionalLoad = false;
        }

        /// <summary>
        /// Shows additional information about the selected item.
        /// </summary>
        /// <returns></returns>
        private async Task ShowDetailAsync( SearchResultItemViewModel itemViewModel )
        {
            // Passes the item's Guid to the configured navigation action under the item's
            // DetailKey. For DetailKey "key" and Guid g, the target page receives key = g.
            var detailNavigationAction = ViewModel.ConfigurationValues.DetailNavigationAction;

            // Get dictionary to pass and all guids from selected item
            var parameters = new Dictionary<string, string>();

            // With no DetailKey the navigation runs with no parameters.
            if ( itemViewModel.DetailKey.IsNotNullOrWhiteSpace() )
            {
                parameters.Add( itemViewModel.DetailKey, itemViewModel.Guid.ToString() );
            }
            
            await AppState.Current.PerformNavigationAction( this.GetXamPage(), detailNavigationAction, parameters );
        }

        #endregion

        #region IAttachedListener Implementation
        
        /// <summary>
        /// Runs when the attached effect reports the view is on screen; focusing then instead of at
        /// load gives the text box a window to focus in.
        /// </summary>
        public void OnAttachedToWindow()
        {
            if ( ViewModel.ConfigurationValues.AutoFocusKeyboard )
            {
                // The 300 argument is handed to FocusWhenReady with the focus request.
                _searchField?.FocusWhenReady( 300 );
            }
        }

        public void OnDetachedFromWindow()
        {

        }

        #endregion

        /// <summary>
        /// Provides for binding data that needs to be observable and calculated in
        /// in real time.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            #region Properties

            /// <summary>
            /// Determines if there are more results available.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance has more; otherwise, <c>false</c>.
            /// </value>
            public bool HasMore
            {
                get { return GetValue<bool>();}
                // IsLoadingInitialItems and IsLoadingAdditionalItems are computed from HasMore, so
                // they are announced here as well.
                set {
                    SetValue( value );
                    OnPropertyChanged( nameof(IsLoadingInitialItems) );
                    OnPropertyChanged( nameof(IsLoadingAdditionalItems) );
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is in the process of adding items.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance is in the process of adding items; otherwise, <c>false</c>.
            /// </value>
            public bool AddingItems { get; set; } = false;

            /// <summary>
            /// Initial Load
            /// </summary>
            /// <value>
            ///   Determines if this instance's loading sequences is for the first load or a load more.
            /// </value>
            public bool InitialLoad
            {
                get { return GetValue<bool>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// Additional Load
            /// </summary>
            /// <value>
            ///   Determines if this instance's loading sequences is for the first load or a load more.
            /// </value>
            public bool AdditionalLoad
            {
                get { return GetValue<bool>(); }
                set { SetValue( value ); }
            }

            /// <summary>
            /// True only while loading with no items and no further pages; IsLoadingAdditionalItems
            /// is its opposite case, loading while items exist and more remain.
            /// </summary>
            public bool IsLoadingInitialItems => IsLoadingItems && !HasMore && SearchItems.Count == 0;

            public bool IsLoadingAdditionalItems => IsLoadingItems && HasMore && SearchItems.Count > 0;

            /// <summary>
            /// Determines if the results are still loading.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance is loading items; otherwise, <c>false</c>.
            /// </value>
            public bool IsLoadingItems
            {
                get { return GetValue<bool>(); }
                // HasItems and both derived loading flags read this value, so each is announced
                // along with it.
                set {
                    SetValue( value );
                    OnPropertyChanged( nameof( HasItems ) );
                    OnPropertyChanged( nameof( IsLoadingInitialItems ) );
                    OnPropertyChanged( nameof( IsLoadingAdditionalItems ) );
                }
            }

            /// <summary>
            /// Determines if the search results has any items in it.
            /// </summary>
            /// <value><c>true</c> if this instance has items; otherwise, <c>false</c>.</value>
            public bool HasItems => SearchItems.Any() || IsLoadingItems;

            private ObservableCollection<SearchResultItemViewModel> _searchItems;

            /// <summary>
            /// Gets or sets the available items.
            /// </summary>
            public ObservableCollection<SearchResultItemViewModel> SearchItems
            {
                get
                {
                    // Created on first read, with the change handler attached, so the list can be
                    // bound and cleared before any results exist.
                    if ( _searchItems == null )
                    {
                        _searchItems = new ObservableCollection<SearchResultItemViewModel>();
                        _searchItems.CollectionChanged += OnSearchItemsChanged;
                    }

                    return _searchItems;
                }
                set
                {
                    // The handler moves from the old collection to the new one so that only the
                    // current collection raises change notices.
                    if ( _searchItems != null )
                    {
                        _searchItems.CollectionChanged -= OnSearchItemsChanged;
                    }

                    _searchItems = value;

                    if ( _searchItems != null )
                    {
                        _searchItems.CollectionChanged += OnSearchItemsChanged;
                    }

                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Null when the list is empty. These are computed, so OnSearchItemsChanged announces
            /// them after every add, remove or clear.
            /// </summary>
            public Guid? FirstItem => SearchItems.FirstOrDefault()?.Guid;

            public Guid? LastItem => SearchItems.LastOrDefault()?.Guid;

            /// <summary>
            /// Every computed property that depends on the collection's contents is announced here,
            /// because the collection raises no change notice for those properties itself.
            /// </summary>
            private void OnSearchItemsChanged( object sender, NotifyCollectionChangedEventArgs e )
            {
                OnPropertyChanged( nameof( HasItems ) );
                OnPropertyChanged( nameof( IsLoadingInitialItems ) );
                OnPropertyChanged( nameof( IsLoadingAdditionalItems ) );
                OnPropertyChanged( nameof( LastItem ) );
                OnPropertyChanged( nameof( FirstItem ) );
            }

            public List<HistoricalSearchItem> HistoricSearchItems
            {
                get
                {
                    // Never returns null; without a stored value it gives a new empty list each
                    // time.
                    return GetValue<List<HistoricalSearchItem>>() ?? new List<HistoricalSearchItem>();
                }
                set
                {
                    // Stores a copy sorted newest first by SearchedDateTime; the setter expects a
                    // non-null list.
                    var value2 = value.OrderByDescending( i => i.SearchedDateTime ).ToList();

                    SetValue( value2 );
                }
            }

            #endregion
        }
    }
}
