using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Markup;
using Rock.Common.Mobile.Blocks.Connection;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using DevicePlatform = Microsoft.Maui.Devices.DevicePlatform;
using IconButton = IxroVo.UI.Views.IconButton;
using ScrollView = IxroVo.Cms.ScrollView;
using GetRequestsViewModel = Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList.GetRequestsViewModel;
using GetConnectionRequestsFilterViewModel = Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList.GetConnectionRequestsFilterViewModel;

namespace IxroVo.Blocks.Connection
{
    /// <summary>
    /// A block for viewing and filtering a list of connection requests.
    /// </summary>
    [BlockTypeGuid( "612E9E13-434F-4E47-958D-37E1C3EEF304" )]
    public class ConnectionRequestList : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList.Configuration, BlockViewModel<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestList.Configuration>>
    {
        #region Keys

        /// <summary>
        /// Page parameter names.
        /// </summary>
        public static class PageParameterKeys
        {
            /// <summary>
            /// Key for the parameter that tells the block to only show my connections by default.
            /// </summary>
            public const string FilterOnlyShowMyConnections = "FilterOnlyShowMyConnections";

            /// <summary>
            /// Key for the parameter that tells the block to only show requests in these states.
            /// </summary>
            public const string FilterRequestStates = "FilterRequestStates";
        }

        private static class PageParameterKey
        {
            public const string ConnectionOpportunityGuid = "ConnectionOpportunityGuid";
        }

        private class FilterKey
        {
            public const string OnlyMyConnections = "filter-OnlyMyConnections";
            public const string OnlyPastDue = "filter-OnlyPastDue";
            public const string ConnectionStates = "filter-ConnectionStates";
            public const string CampusGuid = "filter-CampusGuid";
        }

        #endregion

        #region Members

        /// <summary>
        /// A reference to the context menu button so we can easily update its status.
        /// </summary>
        private IconButton _contextMenuBtn;

        /// <summary>
        /// Contains all requests data.
        /// </summary>
        private StackLayout _requestsLayout;

        /// <summary>
        /// The button used to show the next page.
        /// </summary>
        private Button _showMoreButton;

        private GetConnectionRequestsFilterViewModel _filter = new GetConnectionRequestsFilterViewModel();

        private ConnectionRequestViewModelSortProperty? _sortProperty;

        private int _nextPage = 0;

        #endregion

        /// <inheritdoc/>
        protected async override Task OnLoadAsync()
        {
            // ContainsKey is checked first so that an absent parameter leaves the filter's own
            // default alone; the fallback passed to GetValueOrDefault is therefore never used.
            if ( RockPageView.QueryStringParams.ContainsKey( PageParameterKeys.FilterOnlyShowMyConnections ) )
            {
                _filter.OnlyMyConnections = RockPageView.QueryStringParams
                    .GetValueOrDefault( PageParameterKeys.FilterOnlyShowMyConnections, true.ToString() )
                    .AsBoolean();
            }

            if ( RockPageView.QueryStringParams.ContainsKey( PageParameterKeys.FilterRequestStates ) )
            {
                // The parameter is parsed as a JSON list of ConnectionState; text that does not
                // parse yields null, which clears any state filter instead of failing the load.
                _filter.ConnectionStates = RockPageView
                    .QueryStringParams
                    .GetValueOrDefault( PageParameterKeys.FilterRequestStates, new List<ConnectionState> { ConnectionState.Active }.ToString() )
                    .FromJsonOrNull<List<ConnectionState>>();
            }

            // A saved user preference overrides the page parameters read above, so a query-string
            // filter only applies when the user has no stored choice for that key.
            if ( GetBlockUserPreference( FilterKey.OnlyMyConnections ).IsNotNullOrWhiteSpace() )
            {
                _filter.OnlyMyConnections = GetBlockUserPreference( FilterKey.OnlyMyConnections ).AsBoolean();
            }

            if ( GetBlockUserPreference( FilterKey.OnlyPastDue ).IsNotNullOrWhiteSpace() )
            {
                _filter.OnlyPastDue = GetBlockUserPreference( FilterKey.OnlyPastDue ).AsBoolean();
            }

            if ( GetBlockUserPreference( FilterKey.ConnectionStates ).IsNotNullOrWhiteSpace() )
            {
                _filter.ConnectionStates = GetBlockUserPreference( FilterKey.ConnectionStates ).FromJsonOrNull<List<ConnectionState>>();
            }

            if ( GetBlockUserPreference( FilterKey.CampusGuid ).IsNotNullOrWhiteSpace() )
            {
                _filter.CampusGuid = GetBlockUserPreference( FilterKey.CampusGuid ).AsGuidOrNull();
            }

            // The sort key is a plain string rather than a FilterKey entry, and it must match the
            // key written in SaveSortAsync or the choice will not be restored.
            if ( GetBlockUserPreference( "SortProperty" ).IsNotNullOrWhiteSpace() )
            {
                // An unrecognized stored value converts to null, which means no sort is requested.
                _sortProperty = GetBlockUserPreference( "SortProperty" ).ConvertToEnumOrNull<ConnectionRequestViewModelSortProperty>();
            }

            _filter.SortProperty = _sortProperty;

            var parameters = new Dictionary<string, object>
            {
                { "connectionOpportunityGuid", RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKey.ConnectionOpportunityGuid, "" ).AsGuid() },
                { "filter", _filter },
                { "pageNumber", _nextPage }
            };

            var result = await InvokeBlockActionAsync<GetRequestsViewModel>( "GetRequests", parameters );

            // On failure the whole block is replaced by a warning, and no header, list or menu
            // button is built.
            if ( !result.IsSuccess || result.Data is null )
            {
                Content = new NotificationBox
                {
                    NotificationType = IxroVo.Cms.NotificationType.Warning,
                    Text = result.ErrorMessage ?? "Could not display a list of connection requests."
                };

                return;
            }

            // The page counter advances only after a successful response, so a failed request is
            // retried for the same page number.
            ++_nextPage;

            ConfigureContent( result.Data );
            // This must run after ConfigureContent because that method creates _contextMenuBtn.
            UpdateFilterButton();
        }

        private void ConfigureContent( GetRequestsViewModel viewModel )
        {
            var root = new StackLayout().AddCssClass( "connection-request-list-layout spacing-8" );

            var headerView = GetHeaderView( viewModel );
            if ( headerView is not null )
            {
                root.Add( headerView );
            }

            var requestsHeader = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                }
            }
                .AddCssClass( "requests-header" );

            root.Add( requestsHeader );

            var titleLbl = new Label
            {
                Text = "Requests",
                VerticalOptions = LayoutOptions.Center
            }
                .AddCssClass( "title title1 bold text-interface-strongest" );

            requestsHeader.Add( titleLbl );

            _contextMenuBtn = IconButton.GetDefaultContextMenuButton().Column( 1 );
            // Tapping the button itself opens the filter, while the context menu set below offers
            // both Filter and Sort.
            _contextMenuBtn.Command = new AsyncCommand( ShowFilterAsync );
            ContextMenu.SetShowMenuOnClick( _contextMenuBtn, true );
            ContextMenu.SetMenu( _contextMenuBtn, new DataTemplate( GetContextMenu ) );

            requestsHeader.Add( _contextMenuBtn );

            _requestsLayout = new StackLayout()
                .AddCssClass( "connection-requests" );

            root.Add( _requestsLayout );

            _showMoreButton = new Button
            {
                Text = "Show More",
                Command = new AsyncCommand( ShowMoreAsync )
            }
                .AddCssClass( "btn btn-default show-more-button" );

            root.Add( _showMoreButton );

            // Now that the content is setup, append the extra request rows to the content (if any).
            AppendRequestsContent( viewModel );

            Content = root;
        }

        /// <summary>
        /// Defines the options that appear in the context menu.
        /// </summary>
        private Menu GetContextMenu()
        {
            var isIOS = DeviceInfo.Platform == DevicePlatform.iOS;

            return new Menu
            {
                Children =
                {
                    new MenuAction
                    {
                        Title = "Filter",
                        SystemIcon = isIOS ? "line.horizontal.3.decrease.circle" : null,
                        Command = new AsyncCommand( ShowFilterAsync )
                    },
                    new MenuAction
                    {
                        Title = "Sort",
                        SystemIcon = isIOS ? "arrow.up.arrow.down" : null,
                        Command = new AsyncCommand( ShowSortAsync ),
                        IsVisible = AppState.Current.RockServerVersion >= new Version(1, 16, 7, 10) //Hide this menu item if we are on an older version that ignores the sort item.
                    }
                }
            };
        }

        /// <summary>
        /// Shows the sort cover sheet.
        /// </summary>
        private async Task ShowSortAsync()
        {
            var fieldContainer = new FieldContainer().AddCssClass( "p-16" );

            var sheetContent = new StyledBorder
            {
                Content = fieldContainer
            };

            var singleSelectList = new SingleSelectList();

            if ( _sortProperty.HasValue ) 
            {
                // The selection is made before the change handler is attached, so restoring the
                // current sort neither closes the sheet nor reloads the list.
                singleSelectList.SelectedValue = _sortProperty.ToString();
            }

            singleSelectList.PropertyChanged += ( s, e ) =>
            {
                // Any change to the selection closes the sheet and reloads at once, because the
                // sort sheet has no Done button.
                if ( e.PropertyName == nameof( singleSelectList.SelectedValue ) )
                {
                    _sortProperty = singleSelectList.SelectedValue?.ConvertToEnumOrNull<ConnectionRequestViewModelSortProperty>();

                    // The dismissal and reload are dispatched so that they run after the
                    // property-change notification has finished.
                    Dispatcher.Dispatch( async () =>
                    {
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( singleSelectList );
                        await SaveSortAsync();
                    } );
                }
            };

            // Each enum value is listed with its description as the label and its name as the
            // value, which is the form ConvertToEnumOrNull reads back.
            foreach ( var sortPropertyValue in Enum.GetValues<ConnectionRequestViewModelSortProperty>() )
            {
                var displayName = sortPropertyValue.GetDescription();

                singleSelectList.Options.Add( new Parameter
                {
                    Name = displayName,
                    Value = sortPropertyValue.ToString()
                } );
            }

            fieldContainer.Fields.Add( singleSelectList );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), sheetContent, new ShowCoverSheetParameters
            {
                SheetTitle = "Sort"
            }, false, true );
        }

        /// <summary>
        /// Saves the sort and resets the connections view.
        /// </summary>
        /// <returns></returns>
        private async Task SaveSortAsync()
        {
            // The list is cleared and paging restarts at 0 so that the newly sorted results
            // replace the old ones instead of being appended after them.
            _requestsLayout.Children.Clear();

            _nextPage = 0;

            await SetBlockUserPreferencesAsync( new Dictionary<string, string>
            {
                { "SortProperty", _sortProperty.ToString() ?? string.Empty }
            } );

            await LoadMoreRequestsAsync();
        }

        /// <summary>
        /// Generates a view that represents the content that should appear
        /// at the top of the layout that will never be replaced.
        /// </summary>
        /// <param name="viewModel">The view model to be used when generating content.</param>
        /// <returns>A view that represents the content to be placed above the requests.</returns>
        private View GetHeaderView( GetRequestsViewModel viewModel )
        {
            // A null return tells ConfigureContent to leave the header out.
            if ( viewModel.HeaderContent.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                var xaml = XamlExtensions.WrapOuterXamlContent( viewModel.HeaderContent, "ContentView" );

                // Need to use a ContentView for now. We can't use Maui's Content page
                // because it won't render inline. The problem is that Maui assumes this is
                // meant to be the root page of a new view and fights us while we try to
                // fix it.
                var contentView = new ContentView().LoadFromXaml( xaml );

                return contentView;
            }
            catch ( Exception ex )
            {
                // A header that fails to parse is replaced by an error box, so one bad template
                // does not stop the list from rendering.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <summary>
        /// Parses the requests content and appends it to the request list.
        /// This also updates the "Show More" button's visibility.
        /// </summary>
        /// <param name="viewModel">The view model that contains the request content data.</param>
        private void AppendRequestsContent( GetRequestsViewModel viewModel )
        {
            // Empty content returns early and leaves the Show More button's visibility as it was.
            if ( viewModel.Content.IsNullOrWhiteSpace() )
            {
                return;
            }

            try
            {
                var xaml = XamlExtensions.WrapOuterXamlContent( viewModel.Content, "ContentView" );

                // Need to use a ContentView for now. We can't use Maui's Content page
                // because it won't render inline. The problem is that Maui assumes this is
                // meant to be the root page of a new view and fights us while we try to
                // fix it.
                var listGroup = new ContentView().LoadFromXaml( xaml );

                _requestsLayout.Add( listGroup );

                // Visibility is updated only when parsing succeeds; when it fails, the button
                // keeps its previous state.
                _showMoreButton.IsVisible = viewModel.HasMore;
            }
            catch ( Exception ex )
            {
                _requestsLayout.Add( ex.GetNotificationBox( "An error occurred trying to display this content." ) );
            }
        }

        /// <summary>
        /// Sets the state of the "filter" menu button so it indicates whether
        /// the user has filters or sorting applied to the connection request list.
        /// </summary>
        private void UpdateFilterButton()
        {
            // Sorting counts as an active filter here, so the button is highlighted whenever any
            // sort is chosen.
            var filterIsSet =
                ( _filter.OnlyMyConnections == true
                 || _filter.OnlyPastDue == true
                 || _filter.ConnectionStates?.Any() == true
                 || _sortProperty.HasValue
                 || _filter.CampusGuid.HasValue );

            _contextMenuBtn.IsActive = filterIsSet;
        }

        /// <summary>
        /// Loads the next block of requests and appends them to the current request list.
        /// This is used after filtering or sorting, once the request list has been
        /// wiped out to start at the beginning again.
        /// </summary>
        private async Task LoadMoreRequestsAsync()
        {
            // The sort travels inside the filter object, so it is copied over before each reset
            // load.
            _filter.SortProperty = _sortProperty;

            var parameters = new Dictionary<string, object>
            {
                { "connectionOpportunityGuid", RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKey.ConnectionOpportunityGuid, "" ).AsGuid() },
                { "filter", _filter },
                { "pageNumber", _nextPage }
            };

            var result = await InvokeBlockActionAsync<GetRequestsViewModel>( "GetRequests", parameters );

            if ( !result.IsSuccess || result.Data is null )
            {
                // A failure here shows an alert and leaves the cleared list empty, with _nextPage
                // still at 0.
                await this.GetXamPage().DisplayAlert( "Error", result.ErrorMessage ?? "Could not display a list of connection requests.", "OK" );
                return;
            }

            ++_nextPage;

            AppendRequestsContent( result.Data );
        }

        /// <summary>
        /// Shows the filter cover sheet.
        /// </summary>
        private async Task ShowFilterAsync()
        {
            var filterPage = new FilterPage
            {
                Title = "Filters",
                SaveCommand = new AsyncCommand( SaveFilterAsync )
            }.AddCssClass( "filter-page" );

            // Setup the current filter settings.
            filterPage.SetFilter( _filter );

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), filterPage, new ShowCoverSheetParameters
            {
                SheetTitle = filterPage.Title,
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () => await filterPage.SaveAsync() )
                }
            }, false, false );
        }

        /// <summary>
        /// Save the filter and reset the connections view.
        /// </summary>
        private async Task SaveFilterAsync()
        {
            // The filter sheet is expected to be the top modal, wrapped in a NavigationPage; if it
            // is not, nothing is saved.
            if ( Navigation.ModalStack.Last() is not NavigationPage navigationPage )
            {
                return;
            }

            var filterPage = navigationPage.CurrentPage as FilterPage;

            _requestsLayout.Children.Clear();

            _nextPage = 0;

            // Get the filter settings and save them.
            _filter = filterPage.GetFilter();
            await SetBlockUserPreferencesAsync( new Dictionary<string, string>
            {
                { FilterKey.OnlyMyConnections, _filter.OnlyMyConnections.ToString() },
                { FilterKey.OnlyPastDue, _filter.OnlyPastDue.ToString() },
                { FilterKey.ConnectionStates, _filter.ConnectionStates.ToJson() },
                { FilterKey.CampusGuid, _filter.CampusGuid.ToString() ?? string.Empty }
            } );

            // The list reloads before the sheet closes, so a failure alert appears while the
            // filter sheet is still open.
            await LoadMoreRequestsAsync();

            // Update the indicator to show whether filters are set.
            UpdateFilterButton();

            // Close the filter cover sheet.
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Loads the next block of requests and appends them to the current request list.
        /// This should only be called when clicking the "Show More" button; when filtering
        /// or sorting, the LoadMoreRequestsAsync should get called to handle a different
        /// requirement of wiping out the request list before rebuilding it.
        /// </summary>
        private async Task ShowMoreAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                { "connectionOpportunityGuid", RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKey.ConnectionOpportunityGuid, "" ).AsGuid() },
                { "filter", _filter },
                { "pageNumber", _nextPage }
            };

            // This sends the current _filter as it is, including the SortProperty last copied in
            // by LoadMoreRequestsAsync.
            var result = await InvokeBlockActionAsync<GetRequestsViewModel>( "GetRequests", parameters );

            if ( !result.IsSuccess || result.Data is null )
            {
                await this.GetXamPage().DisplayAlert( "Error", result.ErrorMessage ?? "Could not display a list of connection requests.", "OK" );
                return;
            }

            // The counter advances only on success, so pressing Show More again retries the same
            // page.
            ++_nextPage;

            AppendRequestsContent( result.Data );
        }

        /// <summary>
        /// The cover sheet that contains filter options
        /// </summary>
        private class FilterPage : ContentPage
        {
            #region Members

            /// <summary>
            /// The base filter options, such as only showing my connections.
            /// </summary>
            readonly SwitchList _baseFilterOptions;

            /// <summary>
            /// A set of checkbox options representing the various request states.
            /// </summary>
            private readonly SwitchList _requestStatesView;

            /// <summary>
            /// The campus picker that allows selecting a single campus.
            /// </summary>
            private readonly CampusPicker _campusPicker;

            #endregion

            #region Properties

            /// <summary>
            /// This is run by SaveAsync when the Done button is pressed.
            /// </summary>
            public ICommand SaveCommand { get; set; }

            #endregion

            #region Constructors

            public FilterPage()
            {
                var rootLayout = new StackLayout().AddCssClass( "connection-request-list-filter-page-layout" );

                // Only add padding when using style mode
                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    rootLayout.AddCssClass( "p-16" );
                }

                _baseFilterOptions = new SwitchList();

                _baseFilterOptions.Options.Add( new Parameter
                {
                    Name = "Only My Connections",
                    Value = FilterKey.OnlyMyConnections
                } );

                // This setting is only recognized on Rock versions greater than or equal to 1.16.7.10.
                // Displaying it on older versions will only confuse users.
                if ( AppState.Current.RockServerVersion >= new Version( 1, 16, 7, 10 ) )
                {
                    _baseFilterOptions.Options.Add( new Parameter
                    {
                        Name = "Only Past Due",
                        Value = FilterKey.OnlyPastDue
                    } );
                }

                _requestStatesView = new SwitchList
                {
                    Label = "Request States",
                    Options =
                    {
                        new Parameter
                        {
                            // Each state is stored as its integer in text form, which GetFilter
                            // converts back with ConvertToEnum.
                            Value = ConnectionState.Active.ConvertToInt().ToString(),
                            Name = "Active"
                        },
                        new Parameter
                        {
                            Value = ConnectionState.Inactive.ConvertToInt().ToString(),
                            Name = "Inactive"
                        },
                        new Parameter
                        {
                            Value = ConnectionState.FutureFollowUp.ConvertToInt().ToString(),
                            Name = "Future Follow-up"
                        }
                    }
                };

                _campusPicker = new CampusPicker
                {
                    Label = "Campus",
                    IsRequired = false,
                    IsVisible = AppState.Current.RockServerVersion >= new Version( 1, 16, 7, 10 )
                };

                rootLayout.Children.Add( new FieldContainer
                {
                    FieldLayout = UI.FieldLayout.Individual,

                    Fields =
                    {
                        _baseFilterOptions,
                        _requestStatesView,
                        _campusPicker
                    }
                } );

                Content = new ScrollView
                {
                    Content = rootLayout
                };
            }

            #endregion

            #region Methods

            /// <summary>
            /// Set the checkboxes according to the status passed in.
            /// </summary>
            /// <param name="filter">The filters that will be set in the layout.</param>
            public void SetFilter( GetConnectionRequestsFilterViewModel filter )
            {
                var selectedBasicFilterValues = new List<string>();

                if ( filter.OnlyMyConnections )
                {
                    selectedBasicFilterValues.Add( FilterKey.OnlyMyConnections );
                }

                if ( filter.OnlyPastDue )
                {
                    selectedBasicFilterValues.Add( FilterKey.OnlyPastDue );
                }

                _baseFilterOptions.SelectedValues = selectedBasicFilterValues;
                // A null state list is shown as nothing selected.
                _requestStatesView.SelectedValues = filter.ConnectionStates?.Select( s => s.ConvertToInt().ToString() ) ?? new List<string>();

                // With no campus in the filter, the picker's selection is left unchanged rather
                // than cleared.
                if ( filter.CampusGuid.HasValue )
                {
                    _campusPicker.SelectedValue = filter.CampusGuid.ToString();
                }
            }

            /// <summary>
            /// Gets the the filtering option set by the user in the cover sheet
            /// using the checkboxes.
            /// </summary>
            /// <returns>The selected filtering status that the user selected.</returns>
            public GetConnectionRequestsFilterViewModel GetFilter()
            {
                var filter = new GetConnectionRequestsFilterViewModel();

                filter.OnlyMyConnections = _baseFilterOptions.SelectedValues?.FirstOrDefault( s => s == FilterKey.OnlyMyConnections ).IsNotNullOrWhiteSpace() == true;
                filter.OnlyPastDue = _baseFilterOptions.SelectedValues?.FirstOrDefault( s => s == FilterKey.OnlyPastDue ).IsNotNullOrWhiteSpace() == true;
                // When no state is selected, the result is an empty list rather than null, and
                // UpdateFilterButton treats an empty list as no state filter.
                filter.ConnectionStates = _requestStatesView.SelectedValues.Select( v => v.ConvertToEnum<ConnectionState>() ).ToList();
                filter.CampusGuid = _campusPicker.SelectedValue?.AsGuidOrNull();

                return filter;
            }

            public async Task SaveAsync()
            {
                // An AsyncCommand is awaited so that the caller's save finishes before SaveAsync
                // returns; any other command runs without being awaited.
                if ( SaveCommand is AsyncCommand asyncCommand )
                {
                    await asyncCommand.ExecuteAsync();
                    return;
                }

                SaveCommand?.Execute( null );
            }

            #endregion
        }
    }
}
