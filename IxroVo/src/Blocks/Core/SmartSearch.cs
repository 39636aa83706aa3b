/*
 * Implements a search screen that sends the typed term to a server-side "Search" block action and
 * lists person or group results with paging as the user scrolls. OnLoadAsync builds a private
 * InternalViewModel, then a four-row layout whose views bind to it, and may start a first search
 * from the query string. The search field's command runs SearchAsync, which resets, stops or
 * continues paging, swaps in a fresh cancellation source, and hands off to LoadSearchResultsAsync.
 * LoadSearchResultsAsync appends each page by replacing the bound lists, so the ListView and the
 * computed ShowResults flag see the change. Scrolling near the end of the list calls SearchAsync
 * again for the next page. Nested bindable classes copy each response bag into a bindable item
 * with colors, display flags and highlighted data view icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui.Controls;
using Rock.Common.Mobile.Blocks.Core.SmartSearch;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using IxroVo.ViewModels.Core;

namespace IxroVo.Blocks.Core
{
    /// <summary>
    /// Smart Search
    /// </summary>
    [BlockTypeGuid( "9AA64485-9641-4A06-9450-B5244BC1464A" )]
    public class SmartSearch : BlockBase<Rock.Common.Mobile.Blocks.Core.SmartSearch.Configuration, SmartSearchViewModel>
    {
        /// <summary>
        /// Created in InitializeInternalViewModel and stays null if OnLoadAsync stops at the
        /// component check; every binding and both search methods read and write it.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// Assigned in GetResultsCollection; SetCollectionSource does nothing while it is null,
        /// because ConfigureContent builds the search field row before the results row.
        /// </summary>
        private ListView _resultsCollection;

        /// <summary>
        /// Null when the page was opened without the parameter; OnLoadAsync uses a non-blank value
        /// to run an initial search.
        /// </summary>
        protected string SearchTerm => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.SearchTerm );

        /// <summary>
        /// Term of the most recent load; SearchAsync compares it with the current term to choose
        /// between fetching the next page and starting over. Starting empty means the first
        /// non-blank term counts as a new search.
        /// </summary>
        private string _lastSearchTerm = string.Empty;

        /// <summary>
        /// Cancellation source for the load in progress; it is cancelled by a new search, by typing
        /// and by a component change, and SearchAsync replaces it each time.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        
        public SmartSearch()
        {
            Expands = true;
        }

        #region Lifecycle methods

        /// <summary>
        /// The order of steps matters: the view model must exist before ConfigureContent, because
        /// every view built there binds to it.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // With no components there is nothing to search, so the block shows only the notice
            // and never creates the view model, layout or event handlers.
            if ( ViewModel.ConfigurationValues.SearchComponents == null || !ViewModel.ConfigurationValues.SearchComponents.Any() )
            {
                Content = new NotificationBox() { Text = "No search components have been configured." };
                return;
            }

            // Must run first: GetSearchField reads _viewModel.SearchComponents, and every binding
            // uses _viewModel as its source.
            InitializeInternalViewModel();
            ConfigureContent();
            // A term passed in the query string is pushed into the field through the TwoWay
            // binding and searched once. For example, SearchTerm=ann loads the first page for
            // "ann" with the first configured component.
            if ( SearchTerm.IsNotNullOrWhiteSpace() )
            {
                _viewModel.CurrentSearchTerm = SearchTerm;
                await SearchAsync();
            }
        }

        #endregion

        /// <summary>
        /// The lists start empty rather than null because ShowResults and LoadSearchResultsAsync
        /// call Count on them. HasMore starts true so the first SearchAsync is not stopped by its
        /// no-more-results check.
        /// </summary>
        private void InitializeInternalViewModel()
        {
            _viewModel = new InternalViewModel();

            _viewModel.PersonResults = new List<PersonSearchItemResultBagBindable>();
            _viewModel.GroupResults = new List<GroupSearchItemResultBagBindable>();
            // Assigning SearchComponents also selects the first component as
            // CurrentSearchComponent, through that property's setter.
            _viewModel.SearchComponents = ViewModel.ConfigurationValues.SearchComponents.Select( SearchComponentBagBindable.CopyFromBag );
            _viewModel.HasMore = true;
            
        }

        /// <summary>
        /// Clears the current search term and resets the paging state.
        /// </summary>
        private void ClearSearch()
        {
            // The result lists are left in place; the blank term alone makes ShowResults false, so
            // the border shows the empty view. The lists are replaced when the next search uses a
            // term that differs from _lastSearchTerm.
            _viewModel.CurrentSearchTerm = string.Empty;
            _viewModel.HasMore = true;
        }

        /// <summary>
        /// Sets content for the page, such as the header, search field, results, and footer content.
        /// </summary>
        private void ConfigureContent()
        {
            // Rows are header (auto), search field (auto), results (star, taking the remaining
            // height) and footer (auto).
            var grid = new Grid() { RowDefinitions = { new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ), new RowDefinition(), new RowDefinition( GridLength.Auto ) } }.AddCssClass( "gap-row-16" );

            grid.Add( GetHeaderContent(), 0, 0 );
            grid.Add( GetSearchField(), 0, 1 );
            grid.Add( GetResultsCollection(), 0, 2 );
            grid.Add( GetFooterContent(), 0, 3 );
            
            Content = grid;
        }

        /// <summary>
        /// Called by the search field's command, by OnLoadAsync and by ItemAppearing for the next
        /// page. The body runs on the thread pool through Task.Run and takes one of three paths:
        /// stop, reset then load, or load the next page for the same term.
        /// </summary>
        private async Task SearchAsync()
        {
            await Task.Run( async () =>
            {
                // if there are no more results to fetch for this search term, stop
                if ( _viewModel.CurrentSearchTerm == _lastSearchTerm && !_viewModel.HasMore )
                {
                    // Reached when scrolling asks for another page after the server reported none
                    // left. A different term skips this check and resets HasMore below.
                    return;
                }

                // if the search term is empty, stop
                if ( _viewModel.CurrentSearchTerm.IsNullOrWhiteSpace() )
                {
                    // _lastSearchTerm is left as it was. If the user clears "ann" and types "ann"
                    // again, the reset below is skipped, but the lists are already empty, so the
                    // load starts at offset 0.
                    _viewModel.HasMore = true;
                    (_viewModel.PersonResults, _viewModel.GroupResults) = ( new List<PersonSearchItemResultBagBindable>(), new List<GroupSearchItemResultBagBindable>() );
                    return;
                }
                
                // if the search term is different to the last search term, reset for a new search
                if ( _viewModel.CurrentSearchTerm != _lastSearchTerm )
                {
                    // Emptying both lists makes the next request's offset 0 and hides the old
                    // results through ShowResults.
                    _viewModel.HasMore = true;
                    (_viewModel.PersonResults, _viewModel.GroupResults) = ( new List<PersonSearchItemResultBagBindable>(), new List<GroupSearchItemResultBagBindable>() );
                }

                // Cancel the previously awaited task.
                _cts?.Cancel();
                // The new source is stored before the load starts, so a later search, a keystroke
                // or a component change cancels this load rather than an earlier one.
                var newCts = new CancellationTokenSource();
                _cts = newCts;

                try
                {
                    // Only cancellation is caught here; any other exception from the load
                    // propagates to whoever awaited SearchAsync.
                    await LoadSearchResultsAsync( newCts.Token );
                }
                catch ( OperationCanceledException )
                {
                    // ignore cancellations that was thrown by newCts.Token
                }
            } );
        }

        /// <summary>
        /// Checks the token before each step that changes state, so a superseded load stops before
        /// it writes stale results into the lists.
        /// </summary>
        private async Task LoadSearchResultsAsync( CancellationToken token = default )
        {
            token.ThrowIfCancellationRequested();
            // IsSearching blocks paging in ItemAppearing and, while no results are shown, switches
            // the empty view to the activity indicator. The term is recorded before the request so
            // SearchAsync treats later calls with the same term as paging.
            _viewModel.IsSearching = true;
            _lastSearchTerm = _viewModel.CurrentSearchTerm;

            // create request
            var offset = _viewModel.PersonResults.Count() + _viewModel.GroupResults.Count();
            // Offset is the combined count of both lists. For example, with 20 people already
            // shown the request asks for results from offset 20, and the response is appended
            // after them.
            var requestBag = new SearchRequestBag { SearchComponentGuid = _viewModel.CurrentSearchComponent.Guid, SearchTerm = _viewModel.CurrentSearchTerm, Offset = offset };

            // perform search
            token.ThrowIfCancellationRequested();
            // The request bag is sent to the server-side "Search" action under the parameter key
            // "requestBag".
            var result = await InvokeBlockActionAsync<SearchResponseBag>( $"Search", new Dictionary<string, object> { { "requestBag", requestBag } } );
            // A load cancelled while awaiting the server throws OperationCanceledException here,
            // which SearchAsync swallows, so its response is discarded.
            token.ThrowIfCancellationRequested();

            // On failure the lists and HasMore are left unchanged, so scrolling can retry the same
            // page. IsSearching is cleared so ItemAppearing is no longer blocked.
            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( "An error occurred while searching.", ToastHelper.ToastDuration.Short );
                _viewModel.IsSearching = false;
                return;
            }

            // These configuration flags are copied into every person result so the item template
            // can show or hide those fields.
            var showAge = ViewModel.ConfigurationValues.ShowAge;
            var showBirthdate = ViewModel.ConfigurationValues.ShowBirthdate;
            var showSpouse = ViewModel.ConfigurationValues.ShowSpouseName;
            var showAddress = ViewModel.ConfigurationValues.ShowAddress;
            var showPhone = ViewModel.ConfigurationValues.ShowPhoneNumber;

            // copy results to bindable
            var personResults = result.Data.Result.PersonResults?.Select( bag => { return PersonSearchItemResultBagBindable.CreatePersonResultBindable( BindingContext, bag, ViewModel.ConfigurationValues.PersonDetailPage, result.Data.Result.DataViewIcons, showAge, showBirthdate, showSpouse, showAddress, showPhone ); } ) ?? new List<PersonSearchItemResultBagBindable>();
            // A missing list in the response maps to an empty list; both mappings are lazy
            // Selects, so the bindables are created when the code below enumerates them.
            var groupResults = result.Data.Result.GroupResults?.Select( bag => { return GroupSearchItemResultBagBindable.CreateGroupSearchResultBindable( BindingContext, bag, ViewModel.ConfigurationValues.GroupDetailPage, result.Data.Result.DataViewIcons ); } ) ?? new List<GroupSearchItemResultBagBindable>();

            // check for cancellation or else we will break our list indexing because we disabled items appearing updates
            token.ThrowIfCancellationRequested();

            // add results to current collection
            if ( personResults.IsNotNullOrEmpty() )
            {
                // A new list is built and assigned rather than adding to the existing one, because
                // List<T> raises no collection events. Assigning through the setter raises
                // PropertyChanged, which rebinds the ListView and updates ShowResults.
                var resultsToDisplay = new List<PersonSearchItemResultBagBindable>();
                resultsToDisplay.AddRange( _viewModel.PersonResults );
                resultsToDisplay.AddRange( personResults );
                personResults = resultsToDisplay;

                _viewModel.PersonResults = personResults.ToList();
            }
            else if ( groupResults.IsNotNullOrEmpty() )
            {
                // Groups are appended only when the person results from this response are null or
                // empty, so each response adds to one list at most.
                var resultsToDisplay = new List<GroupSearchItemResultBagBindable>();
                resultsToDisplay.AddRange( _viewModel.GroupResults );
                resultsToDisplay.AddRange( groupResults );
                groupResults = resultsToDisplay;
                
                _viewModel.GroupResults = groupResults.ToList();
            }

            // When the server reports no more results, SearchAsync's first check and ItemAppearing
            // stop requesting pages for this term.
            _viewModel.HasMore = result.Data.HasMore;
            _viewModel.IsSearching = false;
        }

        /// <summary>
        /// Binds ItemsSource to the person or group list, depending on which supported set in
        /// SmartSearchConstants contains the current component's Guid, and picks that component's
        /// item template.
        /// </summary>
        private void SetCollectionSource()
        {
            var currentSearchComponent = _viewModel.CurrentSearchComponent;

            if ( _resultsCollection == null )
            {
                // the results list has not been created yet
                return;
            }

            // get correct collection and set itemssource
            if ( SmartSearchConstants.SupportedPersonSearchComponents.Contains( currentSearchComponent.Guid ) )
            {
                // Binding by property name, instead of assigning the list, lets each list
                // replacement in LoadSearchResultsAsync reach the ListView.
                _resultsCollection.SetBinding( ListView.ItemsSourceProperty, new Binding( nameof( _viewModel.PersonResults ), source: _viewModel ) );
            }
            else if ( SmartSearchConstants.SupportedGroupSearchComponents.Contains( currentSearchComponent.Guid ) )
            {
                _resultsCollection.SetBinding( ListView.ItemsSourceProperty, new Binding( nameof( _viewModel.GroupResults ), source: _viewModel ) );
            }
            else
            {
                // A component in neither supported set shows no items.
                _resultsCollection.ItemsSource = null;
            }

            // get correct template and set template
            var templateService = AppState.Current.GetService<SearchTemplates>();
            // The template is looked up by the component's TemplateKey on every call, so switching
            // components also switches the item layout.
            _resultsCollection.ItemTemplate = templateService.GetByTemplateKey( currentSearchComponent.TemplateKey );
        }

        /// <summary>
        /// Creates the header view based using the content from the config.
        /// </summary>
        /// <returns></returns>
        private IView GetHeaderContent()
        {
            // Same pattern as GetFooterContent: the configured content is parsed by
            // WrapAndLoadFromXaml into a ContentView.
            var htmlContent = ViewModel.ConfigurationValues.HeaderContent;

            // return empty content view if no content
            if ( htmlContent.IsNullOrWhiteSpace() )
            {
                // An empty ContentView still fills the header row, which is sized Auto.
                return new ContentView();
            }

            return new ContentView().WrapAndLoadFromXaml( htmlContent );
        }

        /// <summary>
        /// Creates the search field view.
        /// </summary>
        /// <returns></returns>
        private IView GetSearchField()
        {
            // The search field receives the component list, and its SearchCommand runs
            // SearchAsync. StoppedTypingBehaviorThreshold comes from configuration.
            var searchField = new SearchFieldView( _viewModel.SearchComponents )
            {
                AutoFocusKeyboard = ViewModel.ConfigurationValues.AutoFocusKeyboard,
                StoppedTypingBehaviorThreshold = ViewModel.ConfigurationValues.StoppedTypingBehaviorThreshold,
                SearchCommand = new AsyncCommand( SearchAsync )
            };

            // The TwoWay bindings carry user input into the view model, where the term setter also
            // refreshes ShowResults. They also carry values set in code, such as a query-string
            // term or a cleared term, back into the field.
            searchField.SetBinding( SearchFieldView.CurrentSearchComponentProperty, new Binding( nameof( _viewModel.CurrentSearchComponent ), BindingMode.TwoWay, source: _viewModel ) );
            searchField.SetBinding( SearchFieldView.CurrentSearchTermProperty, new Binding( nameof( _viewModel.CurrentSearchTerm ), BindingMode.TwoWay, source: _viewModel ) );

            // Any keystroke cancels the load in progress at once; the next load starts only when
            // the field runs SearchCommand.
            searchField.SearchTermChanged += () => { _cts?.Cancel(); };

            searchField.SearchComponentChanged += () =>
            {
                // ClearSearch runs before SetCollectionSource so the old results are hidden before
                // the list is rebound and given the new component's template.
                _cts?.Cancel();
                ClearSearch();
                SetCollectionSource();
            };

            // Wrap in a StyledBorderView with no padding and a fixed height of 48dp
            return new StyledBorderView { Content = searchField }.StyleDefaultCard( false ).Padding( 0 ).Height( 48 );
        }

        /// <summary>
        /// Creates the collection view (list view) with the results, including the empty message.
        /// </summary>
        /// <returns></returns>
        private IView GetResultsCollection()
        {
            // The border's content switches between the result list and the empty view through the
            // ShowResults binding below.
            var resultsBorder = new StyledBorderView().Padding( 0 ).StyleDefaultCard( false );
            
            // RecycleElement reuses cells while scrolling, and HasUnevenRows lets templates set
            // their own row heights.
            var resultsCollection = new ListView( ListViewCachingStrategy.RecycleElement ) { SelectionMode = ListViewSelectionMode.None, HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, VerticalScrollBarVisibility = ScrollBarVisibility.Never }.AddCssClass( "bg-interface-softest" );
            // Drives paging: items appearing near the end request the next page.
            resultsCollection.ItemAppearing += ResultsCollection_ItemAppearing;

            // The converter returns the same ListView each time ShowResults is true. When it is
            // false, it builds a new empty view, so that view reflects the term and IsSearching at
            // the moment the flag was raised.
            resultsBorder.SetBinding( Border.ContentProperty, new Binding( nameof( _viewModel.ShowResults), converter: new CustomValueConverter<bool, View>( showResults => showResults ? resultsCollection : GetCollectionEmptyView() ), source: _viewModel ) );

            // Stored before SetCollectionSource, which returns early while the field is null.
            _resultsCollection = resultsCollection;
            SetCollectionSource();
            
            return resultsBorder;
        }
        
        /// <summary>
        /// Requests the next page when an item near the end appears. With 20 items the limit is 20
        /// - 5 = 15, so items 15 to 19 trigger it. With 3 items the limit is -2, so every item
        /// triggers it.
        /// </summary>
        private void ResultsCollection_ItemAppearing( object sender, ItemVisibilityEventArgs e )
        {
            // block if currently searching
            if ( _viewModel.IsSearching )
            {
                return;
            }

            // no more results
            if ( !_viewModel.HasMore )
            {
                return;
            }

            // if appearing item is within 5 away from the end, fetch more results
            if ( _viewModel.PersonResults.Count + _viewModel.GroupResults.Count - 5 <= e.ItemIndex )
            {
                // Fire-and-forget: with the term unchanged, SearchAsync skips the reset and loads
                // from the offset of the current counts.
                Task.Run( SearchAsync );
            }
        }

        /// <summary>
        /// Creates the footer view based using the content from the config.
        /// </summary>
        /// <returns></returns>
        private IView GetFooterContent()
        {
            // Same handling as the header: blank configured content yields an empty view, and
            // anything else is loaded by WrapAndLoadFromXaml.
            var htmlContent = ViewModel.ConfigurationValues.FooterContent;

            // return empty content view if no content
            if ( htmlContent.IsNullOrWhiteSpace() )
            {
                return new ContentView();
            }

            return new ContentView().WrapAndLoadFromXaml( htmlContent );
        }

        /// <summary>
        /// Creates the empty template view that displays based on if the user is searching or if the no results message should display.
        /// </summary>
        /// <returns></returns>
        private ContentView GetCollectionEmptyView()
        {
            // Shows nothing before a term is typed, a spinner while a load is running, and the
            // no-results message once a load has finished empty.
            var contentView = new ContentView();

            if ( _viewModel.CurrentSearchTerm.IsNullOrWhiteSpace() )
            {
                return contentView;
            }

            if ( _viewModel.IsSearching )
            {
                contentView.Content = new IxroVo.Cms.ActivityIndicator() { HeightRequest = 24 };
            }
            else
            {
                contentView.Content = GetNoResultsView();
            }

            return contentView;
        }

        /// <summary>
        /// Gets the view that tells the user there were no results returned from the provided filter.
        /// </summary>
        /// <returns></returns>
        private View GetNoResultsView()
        {
            // Two Auto rows, the search icon and then the text, centered vertically in the results
            // area.
            var stackLayout = new Grid() { RowDefinitions = { new RowDefinition( GridLength.Auto ), new RowDefinition( GridLength.Auto ) }, VerticalOptions = LayoutOptions.Center }.AddCssClass( "gap-row-16" );
            
            stackLayout.Add(
                new Icon
                {
                    HorizontalOptions = LayoutOptions.Center,
                    IconFamily = IconFamily.FontAwesomeSolid,
                    IconClass = "fa fa-search",
                    FontSize = 64
                }.AddCssClass( "text-interface-medium" ), 0, 0 );

            var label = new Label { HorizontalOptions = LayoutOptions.Center }.AddCssClass( "text-interface-strongest body bold" );
            // Bound to the term, so it follows later edits; for the term ann the text reads No
            // results for "ann".
            label.SetBinding( Label.TextProperty, new Binding( nameof( _viewModel.CurrentSearchTerm ), converter: new CustomValueConverter<string, string>( s => $"No results for \"{s}\"" ), source: _viewModel ) );

            stackLayout.Add(
                new StackLayout
                {
                    label,
                    new Label { HorizontalOptions = LayoutOptions.Center, Text = "Check the spelling or try a new search." }.AddCssClass( "text-interface-strong footnote" )
                }.AddCssClass( "spacing-4" ), 0, 1 );

            return stackLayout;
        }

        #region Internal View Model

        /// <summary>
        /// Values are stored through the base class's GetValue and SetValue. ShowResults is
        /// computed, so the setters of the term, both lists and IsSearching raise its change
        /// notification as well.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            public string CurrentSearchTerm
            {
                get
                {
                    return GetValue<string>();
                }

                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( ShowResults ) );
                }
            }

            public SearchComponentBagBindable CurrentSearchComponent
            {
                get
                {
                    return GetValue<SearchComponentBagBindable>();
                }

                set
                {
                    SetValue( value );
                }
            }

            public IEnumerable<SearchComponentBagBindable> SearchComponents
            {
                get
                {
                    return GetValue<IEnumerable<SearchComponentBagBindable>>();
                }

                set
                {
                    SetValue( value );
                    // Selecting the first component here gives CurrentSearchComponent a value
                    // before the search field and the list are bound; OnLoadAsync ensures the
                    // sequence is not empty.
                    CurrentSearchComponent = value.FirstOrDefault();
                }
            }

            public bool ShowResults
            {
                get
                {
                    // True only with a non-blank term and at least one item in either list. For
                    // example, the term "ann" with 0 people and 0 groups gives false, so the empty
                    // view is shown. Both lists must be non-null.
                    return CurrentSearchTerm.IsNotNullOrWhiteSpace() && (PersonResults.Count() > 0 || GroupResults.Count() > 0);
                }
            }

            public List<PersonSearchItemResultBagBindable> PersonResults
            {
                get
                {
                    return GetValue<List<PersonSearchItemResultBagBindable>>();
                }

                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( ShowResults ) );
                }
            }

            public List<GroupSearchItemResultBagBindable> GroupResults
            {
                get
                {
                    return GetValue<List<GroupSearchItemResultBagBindable>>();
                }

                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( ShowResults ) );
                }
            }

            /// <summary>
            /// Written by LoadSearchResultsAsync from the response and reset to true by a new
            /// search or ClearSearch; read by SearchAsync and ItemAppearing to stop paging.
            /// </summary>
            public bool HasMore
            {
                get
                {
                    return GetValue<bool>();
                }

                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// Raising ShowResults here makes the empty view rebuild, switching between the spinner
            /// and the no-results message.
            /// </summary>
            public bool IsSearching
            {
                get
                {
                    return GetValue<bool>();
                }

                set
                {
                    SetValue( value );
                    OnPropertyChanged( nameof( ShowResults ) );
                }
            }

            public System.Guid? DetailPageGuid
            {
                get
                {
                    return GetValue<System.Guid?>();
                }

                set
                {
                    SetValue( value );
                }
            }
        }

        /// <summary>
        /// Bindable group result shown by the group template. Each setter raises PropertyChanging,
        /// then stores the value, then raises PropertyChanged.
        /// </summary>
        internal class GroupSearchItemResultBagBindable : SearchResultBagBindable
        {
            private string _name;

            private string _groupTypeName;

            private string _parentGroupStructure;

            private string _groupTypeForegroundColor;

            private string _groupTypeBackgroundColor;

            public GroupSearchItemResultBagBindable( object baseObject ) : base( baseObject )
            {
            }

            public string Name
            {
                get
                {
                    return this._name;
                }

                set
                {
                    OnPropertyChanging( nameof( Name ) );
                    this._name = value;
                    OnPropertyChanged( nameof( Name ) );
                }
            }

            public string GroupTypeName
            {
                get
                {
                    return this._groupTypeName;
                }

                set
                {
                    OnPropertyChanging( nameof( GroupTypeName ) );
                    this._groupTypeName = value;
                    OnPropertyChanged( nameof( GroupTypeName ) );
                }
            }

            public string ParentGroupStructure
            {
                get
                {
                    return this._parentGroupStructure;
                }

                set
                {
                    OnPropertyChanging( nameof( ParentGroupStructure ) );
                    this._parentGroupStructure = value;
                    OnPropertyChanged( nameof( ParentGroupStructure ) );
                }
            }

            public string GroupTypeForegroundColor
            {
                get
                {
                    return this._groupTypeForegroundColor;
                }

                set
                {
                    OnPropertyChanging( nameof( GroupTypeForegroundColor ) );
                    this._groupTypeForegroundColor = value;
                    OnPropertyChanged( nameof( GroupTypeForegroundColor ) );
                }
            }

            public string GroupTypeBackgroundColor
            {
                get
                {
                    return this._groupTypeBackgroundColor;
                }

                set
                {
                    OnPropertyChanging( nameof( GroupTypeBackgroundColor ) );
                    this._groupTypeBackgroundColor = value;
                    OnPropertyChanged( nameof( GroupTypeBackgroundColor ) );
                }
            }

            /// <summary>
            /// Copies the server bag, then picks the badge colors. A group type color gives a
            /// light-scheme pair. Otherwise the palette's strong and soft info colors are used,
            /// then a pair derived from the plain info color; if none of those keys exist the
            /// colors stay null.
            /// </summary>
            public static GroupSearchItemResultBagBindable CreateGroupSearchResultBindable( object baseObject, GroupSearchItemResultBag bagToCopy, Guid? detailPageGuid, List<DataViewIconBag> icons )
            {
                var bag = new GroupSearchItemResultBagBindable( baseObject )
                {
                    DetailKey = bagToCopy.DetailKey,
                    ParentGroupStructure = bagToCopy.ParentGroupStructure,
                    GroupTypeName = bagToCopy.GroupTypeName,
                    Name = bagToCopy.Name,
                    Guid = bagToCopy.Guid,
                    MatchingDataViews = bagToCopy.MatchingDataViews
                };

                bag.DetailPage = detailPageGuid;

                if ( bagToCopy.GroupTypeColor.IsNotNullOrWhiteSpace() )
                {
                    // CalculateColorPair derives both the background and the foreground from the
                    // single group type color, and both are stored as hex strings.
                    var pair = RockColor.CalculateColorPair( new RockColor( bagToCopy.GroupTypeColor ), ColorScheme.Light );
                    bag.GroupTypeBackgroundColor = pair.BackgroundColor.ToHex();
                    bag.GroupTypeForegroundColor = pair.ForegroundColor.ToHex();
                }
                else
                {
                    var informationColorPalette = AppState.Current.ColorPalette;
                    if ( informationColorPalette.TryGetValue( "app-info-strong", out var foregroundColor ) && informationColorPalette.TryGetValue( "app-info-soft", out var backgroundColor ) )
                    {
                        bag.GroupTypeBackgroundColor = backgroundColor;
                        bag.GroupTypeForegroundColor = foregroundColor;
                    }
                    else if ( informationColorPalette.TryGetValue( "app-info", out var informationColor ) )
                    {
                        var pair = RockColor.CalculateColorPair( new RockColor( informationColor ), ColorScheme.Light );
                        bag.GroupTypeBackgroundColor = pair.BackgroundColor.ToHex();
                        bag.GroupTypeForegroundColor = pair.ForegroundColor.ToHex();
                    }
                }

                if ( icons.IsNotNullOrEmpty() )
                {
                    // Each configured icon is copied and highlighted when this result's
                    // MatchingDataViews contains its Guid. For example, icons A and B with
                    // matching [B] leave A plain and B highlighted. MatchingDataViews must be
                    // non-null when icons are present.
                    bag.DataViewIcons = icons.Select( iconBag => DataViewIconBagBindable.CopyFromBag( iconBag, bag.MatchingDataViews.Contains( iconBag.DataViewGuid ) ) ).ToList();
                }

                return bag;
            }
        }

        /// <summary>
        /// Bindable person result for the person template. It carries the copied person fields plus
        /// the configured flags that decide which optional fields are shown.
        /// </summary>
        internal class PersonSearchItemResultBagBindable : SearchResultBagBindable
        {
            private string _nickName;

            private string _lastName;

            private string _photoUrl;

            private string _email;

            private string _address;

            private string _phoneNumberFormatted;

            private string _connectionStatus;

            private string _connectionStatusColor;

            private int? _age;

            private string _spouseName;

            private bool _showAge;

            private bool _showBirthdate;

            private bool _showSpouse;

            private bool _showAddress;

            private bool _showPhoneNumber;

            public PersonSearchItemResultBagBindable( object baseObject ) : base( baseObject )
            {
            }

            public string NickName
            {
                get
                {
                    return this._nickName;
                }

                set
                {
                    OnPropertyChanging( nameof( NickName ) );
                    this._nickName = value;
                    OnPropertyChanged( nameof( NickName ) );
                }
            }

            public string LastName
            {
                get
                {
                    return this._lastName;
                }

                set
                {
                    OnPropertyChanging( nameof( LastName ) );
                    this._lastName = value;
                    OnPropertyChanged( nameof( LastName ) );
                }
            }

            public string PhotoUrl
            {
                get
                {
                    return this._photoUrl;
                }

                set
                {
                    OnPropertyChanging( nameof( PhotoUrl ) );
                    this._photoUrl = value;
                    OnPropertyChanged( nameof( PhotoUrl ) );
                }
            }

            public string Email
            {
                get
                {
                    return this._email;
                }

                set
                {
                    OnPropertyChanging( nameof( Email ) );
                    this._email = value;
                    OnPropertyChanged( nameof( Email ) );
                }
            }

            public string Address
            {
                get
                {
                    return this._address;
                }

                set
                {
                    OnPropertyChanging( nameof( Address ) );
                    this._address = value;
                    OnPropertyChanged( nameof( Address ) );
                }
            }

            public string PhoneNumberFormatted
            {
                get
                {
                    return this._phoneNumberFormatted;
                }

                set
                {
                    OnPropertyChanging( nameof( PhoneNumberFormatted ) );
                    this._phoneNumberFormatted = value;
                    OnPropertyChanged( nameof( PhoneNumberFormatted ) );
                }
            }

            public string ConnectionStatus
            {
                get
                {
                    return this._connectionStatus;
                }

                set
                {
                    OnPropertyChanging( nameof( ConnectionStatus ) );
                    this._connectionStatus = value;
                    OnPropertyChanged( nameof( ConnectionStatus ) );
                }
            }

            public string ConnectionStatusColor
            {
                get
                {
                    return this._connectionStatusColor;
                }

                set
                {
                    OnPropertyChanging( nameof( ConnectionStatusColor ) );
                    this._connectionStatusColor = value;
                    OnPropertyChanged( nameof( ConnectionStatusColor ) );
                }
            }

            public int? Age
            {
                get
                {
                    return this._age;
                }

                set
                {
                    OnPropertyChanging( nameof( Age ) );
                    this._age = value;
                    OnPropertyChanged( nameof( Age ) );
                }
            }

            public string SpouseName
            {
                get
                {
                    return this._spouseName;
                }

                set
                {
                    OnPropertyChanging( nameof( SpouseName ) );
                    this._spouseName = value;
                    OnPropertyChanged( nameof( SpouseName ) );
                }
            }

            public bool ShowAge
            {
                get
                {
                    return this._showAge;
                }

                set
                {
                    OnPropertyChanging( nameof( ShowAge ) );
                    this._showAge = value;
                    OnPropertyChanged( nameof( ShowAge ) );
                }
            }

            public bool ShowBirthdate
            {
                get
                {
                    return this._showBirthdate;
                }

                set
                {
                    OnPropertyChanging( nameof( ShowBirthdate ) );
                    this._showBirthdate = value;
                    OnPropertyChanged( nameof( ShowBirthdate ) );
                }
            }

            public bool ShowSpouse
            {
                get
                {
                    return this._showSpouse;
                }

                set
                {
                    OnPropertyChanging( nameof( ShowSpouse ) );
                    this._showSpouse = value;
                    OnPropertyChanged( nameof( ShowSpouse ) );
                }
            }

            public bool ShowAddress
            {
                get
                {
                    return this._showAddress;
                }

                set
                {
                    OnPropertyChanging( nameof( ShowAddress ) );
                    this._showAddress = value;
                    OnPropertyChanged( nameof( ShowAddress ) );
                }
            }

            public bool ShowPhoneNumber
            {
                get
                {
                    return this._showPhoneNumber;
                }

                set
                {
                    OnPropertyChanging( nameof( ShowPhoneNumber ) );
                    this._showPhoneNumber = value;
                    OnPropertyChanged( nameof( ShowPhoneNumber ) );
                }
            }

            /// <summary>
            /// Builds on CopyFromBag, then adds the detail page, the highlighted data view icons
            /// and the five display flags, which CopyFromBag does not set.
            /// </summary>
            public static PersonSearchItemResultBagBindable CreatePersonResultBindable( object baseObject, PersonSearchItemResultBag bagToCopy, Guid? detailPageGuid, List<DataViewIconBag> icons, bool showAge, bool showBirthdate, bool showSpouse, bool showAddress, bool showPhoneNumber )
            {
                var bag = CopyFromBag( baseObject, bagToCopy );
                bag.DetailPage = detailPageGuid;

                if ( icons.IsNotNullOrEmpty() )
                {
                    // Same highlighting rule as for groups: an icon is highlighted when its data
                    // view Guid appears in this person's MatchingDataViews.
                    bag.DataViewIcons = icons.Select( iconBag => DataViewIconBagBindable.CopyFromBag( iconBag, bag.MatchingDataViews.Contains( iconBag.DataViewGuid ) ) ).ToList();
                }

                bag.ShowAge = showAge;
                bag.ShowBirthdate = showBirthdate;
                bag.ShowSpouse = showSpouse;
                bag.ShowAddress = showAddress;
                bag.ShowPhoneNumber = showPhoneNumber;

                return bag;
            }

            /// <summary>
            /// Copies every person field from the server bag; detail page, icons and display flags
            /// are left for CreatePersonResultBindable.
            /// </summary>
            public static new PersonSearchItemResultBagBindable CopyFromBag( object bindingContext, PersonSearchItemResultBag bag )
            {
                return new PersonSearchItemResultBagBindable( bindingContext )
                {
                    DetailKey = bag.DetailKey,
                    Guid = bag.Guid,
                    NickName = bag.NickName,
                    LastName = bag.LastName,
                    PhotoUrl = bag.PhotoUrl,
                    Email = bag.Email,
                    Address = bag.Address,
                    MatchingDataViews = bag.MatchingDataViews,
                    PhoneNumberFormatted = bag.PhoneNumberFormatted,
                    ConnectionStatus = bag.ConnectionStatus,
                    ConnectionStatusColor = bag.ConnectionStatusColor,
                    Age = bag.Age,
                    SpouseName = bag.SpouseName
                };
            }
        }

        /// <summary>
        /// Holds the fields shared by person and group results. Every result receives the block's
        /// BindingContext as its base object.
        /// </summary>
        internal class SearchResultBagBindable : BindableObjectWrapper
        {
            private Guid? _detailPage;

            private string _detailKey;

            private Guid _guid;

            private List<DataViewIconBagBindable> _dataViewIcons;

            private List<Guid> _matchingDataViews;

            public SearchResultBagBindable( object baseObject ) : base( baseObject )
            {
            }

            public Guid? DetailPage
            {
                get
                {
                    return this._detailPage;
                }

                set
                {
                    OnPropertyChanging( nameof( DetailPage ) );
                    this._detailPage = value;
                    OnPropertyChanged( nameof( DetailPage ) );
                }
            }

            public string DetailKey
            {
                get
                {
                    return this._detailKey;
                }

                set
                {
                    OnPropertyChanging( nameof( DetailKey ) );
                    this._detailKey = value;
                    OnPropertyChanged( nameof( DetailKey ) );
                }
            }

            public Guid Guid
            {
                get
                {
                    return this._guid;
                }

                set
                {
                    OnPropertyChanging( nameof( Guid ) );
                    this._guid = value;
                    OnPropertyChanged( nameof( Guid ) );
                }
            }

            public List<DataViewIconBagBindable> DataViewIcons
            {
                get
                {
                    return this._dataViewIcons;
                }

                set
                {
                    OnPropertyChanging( nameof( DataViewIcons ) );
                    this._dataViewIcons = value;
                    OnPropertyChanged( nameof( DataViewIcons ) );
                }
            }

            public List<Guid> MatchingDataViews
            {
                get
                {
                    return this._matchingDataViews;
                }

                set
                {
                    OnPropertyChanging( nameof( MatchingDataViews ) );
                    this._matchingDataViews = value;
                    OnPropertyChanged( nameof( MatchingDataViews ) );
                }
            }

            /// <summary>
            /// Copies only DetailKey and Guid; the detail page, icons and matching data views are
            /// filled in by the derived factories.
            /// </summary>
            public new static SearchResultBagBindable CopyFromBag( object bindingContext, SearchResultBag bag )
            {
                return new SearchResultBagBindable( bindingContext )
                {
                    DetailKey = bag.DetailKey,
                    Guid = bag.Guid
                };
            }
        }

        /// <summary>
        /// Bindable copy of one data view icon, plus a flag saying whether the result it belongs to
        /// matches that data view.
        /// </summary>
        internal class DataViewIconBagBindable : ViewModelBindableObject
        {
            public string IconCssClass
            {
                get
                {
                    return this.GetValue<string>();
                }

                set
                {
                    SetValue( value );
                }
            }

            public string HighlightColor
            {
                get
                {
                    return this.GetValue<string>();
                }

                set
                {
                    SetValue( value );
                }
            }

            public System.Guid DataViewGuid
            {
                get
                {
                    return this.GetValue<System.Guid>();
                }

                set
                {
                    SetValue( value );
                }
            }

            public bool HighlightIcon
            {
                get
                {
                    return this.GetValue<bool>();
                }

                set
                {
                    SetValue( value );
                }
            }

            /// <summary>
            /// The highlight flag is supplied by the caller, which computes it from the result's
            /// MatchingDataViews.
            /// </summary>
            public static DataViewIconBagBindable CopyFromBag( DataViewIconBag bag, bool highlight )
            {
                return new DataViewIconBagBindable
                {
                    IconCssClass = bag.IconCssClass,
                    HighlightColor = bag.HighlightColor,
                    DataViewGuid = bag.DataViewGuid,
                    HighlightIcon = highlight
                };
            }
        }

        #endregion

        #region Support Classes

        private static class PageParameterKey
        {
            /// <summary>
            /// Query-string key read by the SearchTerm property to start an initial search.
            /// </summary>
            public const string SearchTerm = "SearchTerm";
        }

        #endregion
    }
}
