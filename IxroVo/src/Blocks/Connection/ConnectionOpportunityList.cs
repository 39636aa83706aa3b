/*
 * Shows a list of connection opportunities. On load it reads a stored user preference into the
 * shared _filter field. It then calls the "GetContent" block action with that filter and the
 * ConnectionTypeGuid query string value, and builds a layout from the XAML the server returns:
 * optional header content, a title row with a filter button, and the list content. The filter
 * button opens a FilterPage cover sheet. Its Done button runs SaveFilterAsync, which copies the
 * page's filter into _filter, saves the preference, reloads only the list content, refreshes the
 * button state and closes the sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Connection.ConnectionOpportunityList;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using IxroVo.UI;
using IxroVo.UI.Views;
using IconButton = IxroVo.UI.Views.IconButton;

using static IxroVo.Blocks.Connection.ConnectionOpportunityList;

namespace IxroVo.Blocks.Connection
{
    [BlockTypeGuid("0015A574-C10A-4530-897C-F7B7C3D9393E")]
    public class ConnectionOpportunityList : BlockBase<Configuration, BlockViewModel<Configuration>>
    {
        /// <summary>
        /// Set only by ConfigureContent. UpdateFilterButton dereferences it, so it must not run
        /// before ConfigureContent has built the header.
        /// </summary>
        private IconButton _filterButton;
        /// <summary>
        /// Stays null when the first load returned blank list content. In that case later filter
        /// reloads have nowhere to place their results.
        /// </summary>
        private ContentView _contentContainer;

        protected override async Task OnLoadAsync()
        {
            // A missing or unparsable preference becomes null, and GetValueOrDefault turns that
            // into false, so the filter starts off.
            _filter.OnlyMyConnections = GetBlockUserPreference( FilterKeys.OnlyMyConnections ).AsBooleanOrNull().GetValueOrDefault();

            // The same parameter set is built again in LoadOpportunitiesAsync. Both must stay in
            // step with what the "GetContent" action expects.
            var parameters = new Dictionary<string, object>
            {
                ["connectionTypeGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKey.ConnectionTypeGuid, "" ).AsGuid(),
                ["filter"] = _filter,
            };

            var viewModelResult = await InvokeBlockActionAsync<GetContentViewModel>( "GetContent", parameters );

            // On failure or null data the whole block becomes a warning box. ConfigureContent and
            // UpdateFilterButton are skipped, so _filterButton stays null.
            if ( !viewModelResult.IsSuccess || viewModelResult.Data == null )
            {
                Content = new IxroVo.Cms.NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = viewModelResult.ErrorMessage ?? "Could not display a list of connection opportunities."
                };
                return;
            }

            ConfigureContent( viewModelResult.Data );
            UpdateFilterButton();
        }

        private void ConfigureContent( GetContentViewModel viewModel )
        {
            var stackLayout = new StackLayout().AddCssClass( "connection-opportunity-list-layout spacing-8" );

            // In legacy style mode the spacing is also set directly, alongside the spacing-8 CSS
            // class.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                stackLayout.Spacing = 8;
            }

            // Header content (optional - controlled by block settings)
            var headerView = GetXamlView( viewModel.HeaderContent );
            // GetXamlView returns null for blank content, so the header row is added only when the
            // server sent header XAML.
            if ( headerView != null )
            {
                stackLayout.Add( ( View ) headerView );
            }

            // Header with title and filter button
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                Padding = 0
            };

            var headerGrid = grid.AddCssClass( "opportunities-header" );

            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                headerGrid.AddCssClass( "mt-4" );
            }

            stackLayout.Add( headerGrid );

            // Title
            headerGrid.Add(
                new Microsoft.Maui.Controls.Label
                {
                    Text = "Opportunities",
                    VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center
                }.AddCssClass( "title title1 text-interface-strongest bold" ),
                column: 0,
                row: 0
            );

            var filterButton = IxroVo.UI.Views.IconButton.GetDefaultFilterMenuButton();
            // Tapping the filter button opens the filter cover sheet through ShowFilterAsync.
            filterButton.Command = new IxroVo.Commands.AsyncCommand( ShowFilterAsync );

            headerGrid.Add( filterButton, column: 1, row: 0 );
            _filterButton = filterButton;

            // Main loop content
            var bottomView = GetXamlView( viewModel.Content );
            // The container is created only for non-blank content, and it is what
            // LoadOpportunitiesAsync later swaps new list content into.
            if ( bottomView != null )
            {
                var bottomContainer = new ContentView { Content = bottomView };
                stackLayout.Add( bottomContainer );
                _contentContainer = bottomContainer;
            }

            Content = stackLayout;
        }

        /// <summary>
        /// Parses the XAML string into a single View using generated XAML.
        /// </summary>
        /// <returns>The parsed view or <c>null</c> if it could not be parsed.</returns>
        private View GetXamlView( string content )
        {
            // Null or whitespace input yields null, and callers treat that as nothing to show.
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                // The fragment is wrapped in an outer ContentView element so it can load as the
                // root of the new ContentView.
                var wrappedXaml = XamlExtensions.WrapOuterXamlContent( content, "ContentView" );
                var containerView = Microsoft.Maui.Controls.Xaml.Extensions.LoadFromXaml( new ContentView(), wrappedXaml );

                return containerView;
            }
            catch ( Exception ex )
            {
                // A parse error produces a notification box returned in place of the view. Bad
                // XAML then shows an error inside the layout instead of throwing.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #region Filter Management

        private static class PageParameterKey
        {
            public const string ConnectionTypeGuid = "ConnectionTypeGuid";
        }

        private static class FilterKeys
        {
            /// <summary>
            /// Serves as both the user preference key and the SwitchList option value, so SetFilter
            /// and GetFilter match on this exact string.
            /// </summary>
            public const string OnlyMyConnections = "filter-OnlyMyConnections";
        }

        /// <summary>
        /// Update the filter button state based on current filter values
        /// </summary>
        private void UpdateFilterButton()
        {
            // The button shows as active exactly when the "only my connections" filter is on.
            _filterButton.IsActive = _filter.OnlyMyConnections;
        }

        private async Task LoadOpportunitiesAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                ["connectionTypeGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKey.ConnectionTypeGuid, "" ).AsGuid(),
                ["filter"] = _filter,
            };

            var viewModelResult = await InvokeBlockActionAsync<GetContentViewModel>( "GetContent", parameters );

            if ( !viewModelResult.IsSuccess || viewModelResult.Data == null )
            {
                // On a failed reload an alert is shown and the list already displayed is left
                // unchanged.
                await this.GetXamPage().DisplayAlert( "Error", viewModelResult.ErrorMessage ?? "Could not display a list of connection opportunities.", "OK" );
                return;
            }

            var content = viewModelResult.Data.Content;

            // When no container exists, the newly loaded content is discarded.
            if ( _contentContainer != null )
            {
                // A blank result clears the previous list.
                _contentContainer.Content = GetXamlView( content );
            }
        }

        private async Task ShowFilterAsync()
        {
            var coverSheet = new FilterPage
            {
                Title = "Filters",
                SaveCommand = new AsyncCommand( SaveFilterAsync )
            }.AddCssClass( "filter-page" );

            // Copies the current filter into the page's switches before it is shown, so the sheet
            // opens reflecting the active state.
            coverSheet.SetFilter( _filter );

            // Done calls coverSheet.SaveAsync, which runs SaveCommand and so SaveFilterAsync. That
            // method closes the sheet itself with PopModalAsync.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), coverSheet, new ShowCoverSheetParameters
            {
                SheetTitle = coverSheet.Title,
                PrimaryActionButton = new Microsoft.Maui.Controls.Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( coverSheet.SaveAsync )
                }
            }, false, false );
        }

        /// <summary>
        /// Saves the filter options and updates UI/Preferences
        /// </summary>
        private async Task SaveFilterAsync()
        {
            // This assumes there is a navigation stack with cover sheet being last popped modal.
            if ( Navigation.ModalStack.Last() is not NavigationPage navigationPage)
            {
                // If the top modal is not a NavigationPage, nothing is saved and the sheet stays
                // open.
                return;
            }

            var coverSheet = navigationPage.CurrentPage as FilterPage;

            // Replaces _filter with the new object built by GetFilter. Later loads and reopening
            // the sheet use this object.
            _filter = coverSheet.GetFilter();

            // Save preferences
            await SetBlockUserPreferenceAsync( FilterKeys.OnlyMyConnections, _filter.OnlyMyConnections.ToString() );

            // The reload runs before the modal is popped, so the sheet stays visible until the
            // request and the content swap finish.
            await LoadOpportunitiesAsync();

            // Update UI
            UpdateFilterButton();

            // Closes the cover sheet only after the preference, the list and the button have been
            // updated.
            await Navigation.PopModalAsync();
        }

        #endregion

        /// <summary>
        /// The filter
        /// </summary>
        private GetConnectionOpportunitiesFilterViewModel _filter = new GetConnectionOpportunitiesFilterViewModel();

        #region Filter Page

        /// <summary>
        /// Page for managing filters.
        /// </summary>
        private class FilterPage : ContentPage
        {
            /// <summary>
            /// A switch list with a single option that represents the "only my connections" filter.
            /// </summary>
            private readonly SwitchList _onlyMyOpportunitiesSl;
            public ICommand SaveCommand { get; set; }

            public FilterPage()
            {
                _onlyMyOpportunitiesSl = new SwitchList
                {
                    Options =
                    {
                        new Parameter
                        {
                            // The display name differs from the value. Only the value, the filter
                            // key, is stored in SelectedValues.
                            Name = "My Connection Requests",
                            Value = FilterKeys.OnlyMyConnections,
                        }
                    },
                };

                Content = new FieldContainer
                {
                    FieldLayout = FieldLayout.Individual,
                    Fields =
                    {
                        _onlyMyOpportunitiesSl
                    }
                };

                // The p-16 padding class is applied only outside legacy style mode.
                if ( !ApplicationDetails.UseLegacyStyleMode() )
                {
                    _onlyMyOpportunitiesSl.AddCssClass( "p-16" );
                }
            }
            
            public void SetFilter( GetConnectionOpportunitiesFilterViewModel filter )
            {
                // Only a true value changes the selection. A false value leaves the new page's
                // default selection in place.
                if ( filter.OnlyMyConnections )
                {
                    _onlyMyOpportunitiesSl.SelectedValues = new List<string> { FilterKeys.OnlyMyConnections };
                }
            }

            public GetConnectionOpportunitiesFilterViewModel GetFilter()
            {
                // OnlyMyConnections is true only when the selected values contain the filter key.
                // For example, ["filter-OnlyMyConnections"] gives true and an empty list gives
                // false.
                return new GetConnectionOpportunitiesFilterViewModel
                {
                    OnlyMyConnections = _onlyMyOpportunitiesSl.SelectedValues.FirstOrDefault( x => x == FilterKeys.OnlyMyConnections ) != null,
                };
            }

            public async Task SaveAsync()
            {
                // An AsyncCommand is awaited so that saving finishes before SaveAsync returns. Any
                // other ICommand is executed without waiting, and a null command does nothing.
                if ( SaveCommand is AsyncCommand asyncCommand )
                {
                    await asyncCommand.ExecuteAsync( null );
                }
                else
                {
                    SaveCommand?.Execute( null );
                }
            }
        }

        #endregion
    }
}
