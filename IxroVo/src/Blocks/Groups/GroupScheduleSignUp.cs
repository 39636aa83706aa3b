/*
 * Shows a logged-in person the schedule times they can sign up for in a group, and lets them turn
 * each sign-up on or off. On load it fetches landing content through a block action, then either
 * renders that XAML or goes straight to the sign-up view for the group the server named. On
 * servers at 1.15.2 or later, the sign-up view is a paged list. GetSignUpData requests week
 * windows, flattens the schedules into date headers and time toggles on the shared
 * InternalViewModel, and OnScroll asks for the next window near the end of the list. Older servers
 * get a legacy stack of toggle buttons, each tracked by a generated key. Toggling saves or deletes
 * the sign-up through further block actions and reports the result in a toast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

using Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Utilities;
using IxroVo.ViewModels.Groups;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Effects;

using CommunityToolkit.Maui.Markup;
using IxroVo.UI.Behaviors;
using IxroVo.UI.Pages;
using ViewCell = IxroVo.Cms.ViewCell;

namespace IxroVo.Blocks.Groups
{
    [BlockTypeGuid( "CA27CB14-22FD-4DE6-9C3B-0EAA0AA84708" )]
    public partial class GroupScheduleSignUp : BlockBase<Configuration, GroupScheduleSignupViewModel>, IxroVo.Cms.IPaginator, Sharpnado.CollectionView.Paging.IInfiniteListLoader
    {
        /// <summary>
        /// A reference dictionary to the signup toggle buttons used by the
        /// legacy sign-up view.
        /// </summary>
        private Dictionary<Guid, ToggleButton> _toggleButtonReference;

        /// <summary>
        /// Initialize the block making it custom expanding.
        /// </summary>
        public GroupScheduleSignUp()
        {
            // Setup the default view model.
            ViewModel.ScheduleSignup = new ScheduleSignupViewModel
            {
                PushToSignupPage = new AsyncCommand( GetSignUpViewAsync )
            };
            // The internal view model is created here, before any binding or fetch uses it.
            // Because ScheduleGroups starts as an empty list, OnScroll's Count and the copy in
            // GetSignUpData have a list to work on from the start.
            this.Effects.Add( new OnAttachedListenerEffect() );
            _viewModel = new InternalViewModel();
            _viewModel.ScheduleGroups = new List<IScheduleSignUpItem>();
            this.Expands = true;
        }

        /// <summary>
        /// Returns early in three cases: no person is logged in, the landing data failed, or
        /// SkipPage sends control on to the sign-up view. Each path leaves Content set by the
        /// method it called.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            if ( AppState.Current.CurrentPerson == null )
            {
                // You must log in to use this block
                Content = new NotificationBox
                {
                    Text = "Please log in to view your scheduling data."
                };

                return;
            }

            await GetScheduleGroupData();

            // A null landing model means GetScheduleGroupData got a failed or empty response and
            // has already replaced Content with a warning box, so nothing else should be drawn.
            if ( _viewModel.LandingPageContentViewModel == null )
            {
                return;
            }
            
            if (_viewModel.LandingPageContentViewModel.SkipPage)
            {
                // If we are skipping the landing page content then fetch the data
                // for the first group in the list. If there are multiple groups
                // they will have an option to swap.
                await GetSignUpViewAsync(_viewModel.SelectedGroup);
            }
            else
            {
                ConfigureLandingPageContent();
            }
        }

        /// <summary>
        /// Sets the first paging window before anything else. StartWeekIndex keeps its default of
        /// 0, so with the default WeekLoadSize of 3 the first fetch covers weeks 0 to 3. The
        /// landing model is stored only on success, which is the signal OnLoadAsync checks.
        /// </summary>
        private async Task GetScheduleGroupData()
        {
            _viewModel.EndWeekIndex = this.WeekLoadSize;

            var landingPageResponse = await InvokeBlockActionAsync<GetLandingPageContentViewModel>( "GetLandingContent", null );
            if ( !landingPageResponse.IsSuccess || landingPageResponse.Data == null )
            {
                // Unsuccessful response or no sign-ups were returned
                this.Content = new NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = landingPageResponse.ErrorMessage ?? "Could not display the scheduling data."
                };

                return;
            }

            _viewModel.LandingPageContentViewModel = landingPageResponse.Data;

            // SelectedGroup is only overwritten when the server names a group; otherwise it keeps
            // its earlier value.
            if ( _viewModel.LandingPageContentViewModel.GroupGuid.HasValue )
            {
                _viewModel.SelectedGroup = _viewModel.LandingPageContentViewModel.GroupGuid;
            }
        }

        private void ConfigureLandingPageContent()
        {
            var config = _viewModel.LandingPageContentViewModel;

            Content = GetXamlView( config.Content );
        }

        /// <summary>
        /// Fetches one window of weeks and appends it to ScheduleGroups, then advances the window.
        /// The IsLoadingMore flag keeps repeated OnScroll dispatches from starting a second fetch
        /// while one is pending. HasMore stops fetching once the window reaches FutureWeeksToShow.
        /// </summary>
        private async Task GetSignUpData()
        {
            if ( _viewModel.IsLoadingMore || !_viewModel.HasMore )
            {
                return;
            }

            _viewModel.IsLoadingMore = true;

            var parameters = new Dictionary<string, object>
            {
                { "GroupGuid", _viewModel.SelectedGroup },
                { "StartWeekIndex", _viewModel.StartWeekIndex },
                { "EndWeekIndex", _viewModel.EndWeekIndex }
            };

            var response = await InvokeBlockActionAsync<GroupScheduleSignUpResponseBag>( "GetScheduleSignUpData", parameters );

            // On failure, IsLoadingMore is cleared so a later scroll can retry the fetch.
            if ( !response.IsSuccess || response.Data == null )
            {
                _viewModel.IsLoadingMore = false;
                await ToastHelper.ShowToastAsync( "There was an error getting the group scheduling data.", ToastHelper.ToastDuration.Short );
                return;
            }

            _viewModel.GroupName = response.Data.GroupName;

            // An empty window does not stop paging. The window advances and the method calls
            // itself, so a run of empty weeks is skipped without waiting for a scroll.
            // IsLoadingMore is cleared first so the recursive call passes the guard. With
            // WeekLoadSize 3 and FutureWeeksToShow 8, the windows go 0–3, 3–6, 6–8, and then start
            // 8 / end min(11, 8) = 8 makes HasMore false and ends the recursion.
            if ( !response.Data.Schedules.Any() )
            {
                _viewModel.IsLoadingMore = false;

                _viewModel.StartWeekIndex = _viewModel.EndWeekIndex;
                _viewModel.EndWeekIndex = Math.Min( _viewModel.EndWeekIndex + this.WeekLoadSize, ViewModel.ConfigurationValues.FutureWeeksToShow );

                _viewModel.HasMore = _viewModel.StartWeekIndex < _viewModel.EndWeekIndex;

                if ( this._viewModel.HasMore )
                {
                    await GetSignUpData();
                }

                return;
            }

            // Sort the returned sign-ups by date and time.
            var groupedItemsByScheduledDate = response.Data.Schedules
                .OrderBy( scheduleGroups => scheduleGroups.ScheduledDateTime )
                .GroupBy( sg => sg.ScheduledDateTime.Date );

            // The new list starts as a copy of the items already shown and gets the new rows
            // appended. It is assigned to ScheduleGroups only at the end, so the bound list stays
            // unchanged until the whole window is processed.
            var itemsSource = new List<IScheduleSignUpItem>( _viewModel.ScheduleGroups );

            // OrderBy runs before GroupBy, and GroupBy keeps source order, so each date's header
            // is followed by that date's schedules in time order.
            foreach ( var scheduleGroup in groupedItemsByScheduledDate )
            {
                // Add in the group header for the first item
                itemsSource.Add( new ScheduleSignUpHeader { ScheduledDateTime = scheduleGroup.Key } );

                // Add in each of the schedules for the date
                foreach ( var schedule in scheduleGroup )
                {
                    // A schedule whose exact date and time already appears among the items,
                    // including items from earlier windows, is not added again. Schedules at the
                    // same moment therefore show as a single toggle.
                    if ( !itemsSource.Any( i => i is GroupScheduleSignUpBagBindable bagBindable && bagBindable.ScheduledDateTime == schedule.ScheduledDateTime ) )
                    {
                        itemsSource.Add( GroupScheduleSignUpBagBindable.CopyFromBag( schedule ) );
                    }
                }
            }

            // Location scheduling counts as on when any location of any schedule in the list
            // reports PeopleNeeded above zero. The same flag decides whether item cells show the
            // people-needed suffix.
            var isLocationSchedulingEnabled = IsLocationSchedulingEnabled( itemsSource );
            _viewModel.IsLocationSchedulingEnabled = isLocationSchedulingEnabled;

            // If people are not needed for a particular day/time then remove the group
            // from the display, unless they are signed up to attend that day/time
            if ( isLocationSchedulingEnabled )
            {
                // ToList iterates a snapshot, so removing entries from itemsSource inside the loop
                // does not break the enumeration. Date headers are never removed, even when every
                // item under them is.
                foreach ( var item in itemsSource.ToList() )
                {
                    if ( item is GroupScheduleSignUpBagBindable )
                    {
                        var bag = item as GroupScheduleSignUpBagBindable;

                        if ( !bag.ShouldDisplay )
                        {
                            itemsSource.Remove( bag );
                        }
                    }
                }
            }

            _viewModel.ScheduleGroups = itemsSource;

            // Advances the window by WeekLoadSize, capped at FutureWeeksToShow. For example, start
            // 0 / end 3 becomes start 3 / end min(6, FutureWeeksToShow).
            _viewModel.StartWeekIndex = _viewModel.EndWeekIndex;
            _viewModel.EndWeekIndex = Math.Min( _viewModel.EndWeekIndex + this.WeekLoadSize, ViewModel.ConfigurationValues.FutureWeeksToShow );
            _viewModel.HasMore = _viewModel.StartWeekIndex < _viewModel.EndWeekIndex;
            _viewModel.IsLoadingMore = false;
        }

        /// <summary>
        /// Builds the newer sign-up view. An auto-height group-name header sits above the paged
        /// list, and both are bound to the internal view model rather than to the BindingContext.
        /// Setting InfiniteListLoader to this block routes scroll positions to OnScroll.
        /// </summary>
        private void ConfigureSignUpContent()
        {
            var listHeader = GetSignUpListHeader();

            var collectionView = new ItemsCollection
            {
                ItemTemplate = new SignUpTemplateSelector
                {
                    ItemTemplate = new SizedDataTemplate( new DataTemplate( () => GetSignUpItemView() ), 48 ),
                    HeaderTemplate = new SizedDataTemplate( new DataTemplate( () => GetSignUpGroupHeader() ), 36 ),
                },
                ItemSpacing = 8,
                InfiniteListLoader = this
            };
            // The binding is one way from ScheduleGroups, so the list follows each new list that
            // GetSignUpData assigns.
            collectionView.SetBinding( Sharpnado.CollectionView.CollectionView.ItemsSourceProperty, new Binding( "ScheduleGroups", BindingMode.OneWay, source: _viewModel ) );

            var layout = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Star )
                }
            };

            layout.Add( listHeader, 0, 0 );
            layout.Add( collectionView, 0, 1 );

            this.Content = layout;
        }

        /// <summary>
        /// An in-house template selector to help show the group header only when needed,
        /// otherwise show the normal sign-up template.
        /// </summary>
        private class SignUpTemplateSelector : DataTemplateSelector
        {
            public DataTemplate HeaderTemplate { get; set; }

            public DataTemplate ItemTemplate { get; set; }

            /// <summary>
            /// Only ScheduleSignUpHeader items get the header template; every other item gets the
            /// toggle template.
            /// </summary>
            protected override DataTemplate OnSelectTemplate( object item, BindableObject container )
            {
                if ( item is ScheduleSignUpHeader )
                {
                    return HeaderTemplate;
                }

                return ItemTemplate;
            }
        }

        /// <summary>
        /// Get the header listed at the top describing the following sign-ups for the selected group.
        /// </summary>
        /// <returns>A label with a particular style that contains the name of the selected group.</returns>
        private View GetSignUpListHeader()
        {
            var groupHeader = new Label()
                .AddCssClass( "h1 signup-header title1 bold text-interface-strongest" );
            groupHeader.SetBinding( Label.TextProperty, new Binding( "GroupName", source: _viewModel ) );

            return groupHeader;
        }

        private ViewCell GetSignUpGroupHeader()
        {
            var dateTitle = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }
                .AddCssClass( "h4 group-header body bold text-interface-stronger" );
            // The binding path resolves against the ScheduleSignUpHeader item and shows the full
            // weekday, month name, day and year.
            dateTitle.SetBinding( Label.TextProperty, new Binding( "ScheduledDateTime", stringFormat: "{0:dddd, MMMM d, yyyy}" ) );

            return new ViewCell
            {
                View = dateTitle,
            };
        }

        /// <summary>
        /// Each cell's toggle passes its own bound item as the command parameter, so
        /// SaveOrDeleteSchedule receives the item that was tapped. The time format shows a value
        /// such as 9:30 AM as "9:30AM".
        /// </summary>
        private ViewCell GetSignUpItemView()
        {
            var group = new ToggleButton()
                .AddCssClass( "signup-btn" );
            group.Command = new AsyncCommand<GroupScheduleSignUpBagBindable>( SaveOrDeleteSchedule );
            group.SetBinding( ToggleButton.IsCheckedProperty, new Binding( "IsSaved" ) );
            group.SetBinding( ToggleButton.CommandParameterProperty, new Binding( "." ) );
            group.SetBinding( ToggleButton.TextProperty, new Binding( "ScheduledDateTime", stringFormat: "{0:h:mmtt}" ) );

            // The flag is read when the cell is created, not bound. The people-needed suffix
            // therefore appears only on cells built while the flag is true.
            if ( _viewModel.IsLocationSchedulingEnabled )
            {
                group.SetBinding( ToggleButton.AppendTextProperty, new Binding( "PeopleNeeded", converter: _peopleNeededTextConverter ) );
            }

            return new ViewCell
            {
                View = group,
            };
        }

        /// <summary>
        /// Saves or deletes the selected schedule.
        /// </summary>
        /// <param name="bag">The schedule to save or delete.</param>
        private async Task SaveOrDeleteSchedule( GroupScheduleSignUpBagBindable bag )
        {
            // Bublups up from the ToggleButton. IsChecked is true when 
            // the ToggleButtonGroup is clicked, and false when it's selected.
            if ( bag.IsSaved )
            {
                // With one location or none, the save goes straight out. With more than one, the
                // location sheet is shown first, and the choice is read from
                // SelectedLocationPreference after ShowLocationPreferenceAsync returns.
                if ( bag.Locations.Count <= 1 )
                {
                    await SaveScheduleAsync( bag );
                }
                else
                {
                    await ShowLocationPreferenceAsync( bag );

                    // The "No Preference" entry is created without a LocationGuid, so choosing it
                    // yields Guid.Empty. That leaves the item's own LocationGuid unchanged.
                    if ( _viewModel.SelectedLocationPreference.HasValue )
                    {
                        if ( _viewModel.SelectedLocationPreference.Value != Guid.Empty )
                        {
                            bag.LocationGuid = _viewModel.SelectedLocationPreference;
                        }
                    }

                    await SaveScheduleAsync( bag );
                }
            }
            else
            {
                await DeleteScheduleAsync( bag );
            }
        }

        /// <summary>
        /// SelectedGroup.Value relies on GetSignUpViewAsync having set a group before any toggle
        /// exists. On success the item is pinned visible through ShouldDisplay, and, when location
        /// scheduling is on, ScheduledWithoutLocation goes up by one. For example, locations
        /// needing 2 and 1 with nothing scheduled show 3 needed; after the save they show 2.
        /// </summary>
        private async Task SaveScheduleAsync(GroupScheduleSignUpBagBindable bag )
        {
            var schedule = new ScheduleSignUpRequestBag
            {
                ScheduledDateTime = bag.ScheduledDateTime,
                GroupGuid = _viewModel.SelectedGroup.Value,
                ScheduleGuid = bag.ScheduleGuid,
            };

            // A location is sent only when a real one was picked; a null or empty preference is
            // left off the request.
            if ( _viewModel.SelectedLocationPreference != null && _viewModel.SelectedLocationPreference != Guid.Empty )
            {
                schedule.LocationGuid = _viewModel.SelectedLocationPreference.Value;
            }

            var parameters = new Dictionary<string, object> { { "Schedule", schedule } };

            // The preference has been copied into the request, so it does not carry over.
            _viewModel.SelectedLocationPreference = null;

            var response = await InvokeBlockActionAsync( "SaveSignUpSchedule", parameters );
            // Both failure paths return before any local count changes, so the item keeps its
            // earlier PeopleNeeded value.
            if ( !response.IsSuccess && response.StatusCode == HttpStatusCode.BadRequest )
            {
                // Display a helpful message if the user is not eligible to 
                // schedule because of the group's requirements
                await ShowToastAsync( response.ErrorMessage, ToastHelper.ToastDuration.Short );
                return;
            }
            else if ( !response.IsSuccess )
            {
                await ShowToastAsync( "There was an unexpected error when saving your schedule.", ToastHelper.ToastDuration.Short );
                return;
            }

            await ShowToastAsync( "Successfully saved the schedule.", ToastHelper.ToastDuration.Short );

            bag.ShouldDisplay = true;
            if ( _viewModel.IsLocationSchedulingEnabled )
            {
                bag.ScheduledWithoutLocation += 1;
            }

            _viewModel.SelectedLocationPreference = null;
        }

        /// <summary>
        /// Makes the API call to delete the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns></returns>
        private async Task DeleteScheduleAsync( GroupScheduleSignUpBagBindable schedule )
        {
            var bag = new ScheduleSignUpRequestBag
            {
                ScheduledDateTime = schedule.ScheduledDateTime,
                GroupGuid = _viewModel.SelectedGroup.Value,
                ScheduleGuid = schedule.ScheduleGuid,
            };

            if ( schedule.LocationGuid.HasValue )
            {
                bag.LocationGuid = schedule.LocationGuid.Value;
            }

            var parameters = new Dictionary<string, object> { { "Schedule", bag } };

            var response = await InvokeBlockActionAsync( "DeleteSignUpSchedule", parameters );
            if ( !response.IsSuccess )
            {
                // The server's message is shown when it has text; otherwise a general message is
                // used.
                var message = response.ErrorMessage.IsNotNullOrWhiteSpace()
                    ? response.ErrorMessage
                    : "There was an unexpected error when deleting your schedule.";
                await ShowToastAsync( message, ToastHelper.ToastDuration.Short );
                return;
            }

            if ( _viewModel.IsLocationSchedulingEnabled )
            {
                schedule.ScheduledWithoutLocation -= 1;
            }

            await ShowToastAsync( "Successfully deleted the schedule.", ToastHelper.ToastDuration.Short );
        }

        /// <summary>
        /// Triggered by the link to the details for the group.
        /// </summary>
        /// <param name="parameter">The unique identifier of the group.</param>
        private async Task GetSignUpViewAsync( object parameter )
        {
            // The parameter is converted through its string form, so either a Guid or a Guid
            // string can select the group. Anything that does not parse leaves SelectedGroup null.
            _viewModel.SelectedGroup = parameter.ToStringSafe().AsGuidOrNull();

            // Most all scheduling logic is driven by group, if no group
            // is returned (if, for example, they are not a group member)
            // then do not push to the sign-up view.
            if ( !_viewModel.SelectedGroup.HasValue )
            {
                return;
            }

            // Servers below 1.15.2 get the legacy stacked layout, built from the
            // GetAvailableScheduleData action.
            if ( AppState.Current.RockServerVersion < new Version( 1, 15, 2 ) )
            {
                Content = await GetSignUpPageViewLegacy( _viewModel.SelectedGroup );
            }
            else
            {
                // The view is built and the first window fetched on the main thread, because
                // ConfigureSignUpContent creates views and replaces Content. GetSignUpData then
                // fills the list it just bound.
                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    ConfigureSignUpContent();
                    await GetSignUpData();
                } );
            }
        }

        /// <summary>
        /// Gets the XAML content view.
        /// </summary>
        /// <param name="content">Xaml to wrap content in.</param>
        /// <returns>A rendered XAML view.</returns>
        private View GetXamlView( string content )
        {
            // Blank content returns null, which leaves the block with no content.
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            // Errors from wrapping or loading the XAML become a notification box instead of
            // leaving the method.
            try
            {
                var wrappedXaml = content.WrapOuterXamlContent( "ContentView" );
                return new ContentView().LoadFromXaml( wrappedXaml );
            }
            catch ( Exception ex )
            {
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <summary>
        /// Adds a "No Preference" entry to the item's own Locations only the first time. Later
        /// calls find it by name and reuse it, and the added entry then counts toward
        /// Locations.Count and PeopleNeeded at zero. The sheet lists the same Locations collection,
        /// so the entry appears there as well.
        /// </summary>
        private async Task ShowLocationPreferenceAsync( GroupScheduleSignUpBagBindable bag )
        {
            // Make sure the 'No Preference' option is at the end
            var noPreferenceListItem = bag.Locations
                .FirstOrDefault( b => b.LocationName == "No Preference" );

            if ( noPreferenceListItem == null )
            {
                noPreferenceListItem = new GroupScheduleSignUpLocationBagBindable { LocationName = "No Preference" };

                bag.Locations.Add( noPreferenceListItem );
            }

            var locationCollection = new CollectionView
            {
                ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem,
                ItemsSource = bag.Locations,
                ItemTemplate = new DataTemplate( () => GetLocationPreferenceItemView() ),
                SelectionMode = SelectionMode.None
            }.AddCssClass( "locations-collection mt-16" );

            await CoverSheetHelper.ShowCoverSheetAsync(this.GetXamPage(), locationCollection, new ShowCoverSheetParameters
            {
                SheetTitle = "Location Preference",
                DismissButtonText = "Dismiss"
            }, true, false );
        }

        /// <summary>
        /// Two class behaviors with opposite conditions give each button exactly one style. Real
        /// locations get btn-primary, and the "No Preference" entry gets btn-outline-primary.
        /// </summary>
        private View GetLocationPreferenceItemView()
        {
            var locationPreferenceButton = new Button()
                .AddCssClass( "btn location-preference-btn" )
                .Margin( new Thickness( 16, 4 ) );

            var addCssWhenNoPreference = new AddCssClassWhenTrue { ClassName = "btn-primary" };
            addCssWhenNoPreference.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( "LocationName", converter: new CustomValueConverter<string, bool>( s => s != "No Preference" ) ) );

            var addCssWhenPreference = new AddCssClassWhenTrue { ClassName = "btn-outline-primary" };
            addCssWhenPreference.SetBinding( AddCssClassWhenTrue.ValueProperty, new Binding( "LocationName", converter: new CustomValueConverter<string, bool>( s => s == "No Preference" ) ) );

            locationPreferenceButton.Behaviors.Add( addCssWhenNoPreference );
            locationPreferenceButton.Behaviors.Add( addCssWhenPreference );

            // Tapping stores the entry's LocationGuid, which is Guid.Empty for "No Preference", in
            // SelectedLocationPreference and closes the sheet. SaveOrDeleteSchedule reads that
            // value after the sheet call returns.
            locationPreferenceButton.Command = new AsyncCommand<GroupScheduleSignUpLocationBagBindable>( async parameter =>
            {
                _viewModel.SelectedLocationPreference = parameter.LocationGuid;

                await CoverSheetHelper.DismissClosestCoverSheetAsync( locationPreferenceButton );
            } );
            locationPreferenceButton.SetBinding( Microsoft.Maui.Controls.Button.TextProperty, new Binding( "LocationName" ) );
            locationPreferenceButton.SetBinding( Microsoft.Maui.Controls.Button.CommandParameterProperty, new Binding( "." ) );

            return new ContentView
            {
                Content = locationPreferenceButton
            };
        }

        #region IInfiniteListLoader

        /// <summary>
        /// Loads the next window when the last visible index passes the count minus five. With 20
        /// items the threshold is 15, so index 16 or higher triggers a load. With fewer than five
        /// items the threshold is negative, so any index triggers. Repeated triggers are absorbed
        /// by the IsLoadingMore and HasMore guards in GetSignUpData.
        /// </summary>
        public void OnScroll( int lastVisibleIndex )
        {
            var loadThreshold = _viewModel.ScheduleGroups.Count - 5;

            if ( lastVisibleIndex > loadThreshold )
            {
                Dispatcher.Dispatch( async () => await GetSignUpData() );
            }
        }

        #endregion

        #region Legacy services

        /// <summary>
        /// A failed location lookup ends quietly with no save. With at most one location the save
        /// happens directly; otherwise the popup page gets SaveScheduleLegacyAsync as the callback
        /// to run once a location is picked.
        /// </summary>
        private async Task DisplayLocationPreferencePopupLegacy( PersonScheduleSignUpViewModel schedule )
        {
            var parameters = new Dictionary<string, object>
            {
                { "GroupGuid", _viewModel.SelectedGroup },
                { "ScheduleGuid", schedule.ScheduleGuid }
            };

            var response = await InvokeBlockActionAsync<List<ListItemViewModel>>( "GetGroupScheduleAssignmentLocations", parameters );

            if ( !response.IsSuccess )
            {
                return;
            }

            if ( response.Data.Count <= 1 )
            {
                await SaveScheduleLegacyAsync( schedule );
                return;
            }

            var popupPage = new GroupScheduleSignUpLocationPopupPage( response.Data, schedule, SaveScheduleLegacyAsync );
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), popupPage, new ShowCoverSheetParameters
            {
                SheetTitle = popupPage.Title,
                IsNavigationPage = false,
                DismissButtonText = "Dismiss"
            }, false, false );
        }

        /// <summary>
        /// <para>
        /// Handles the saving or deleting of the schedule.
        /// </para>
        /// <para>
        /// The parameter is a <see cref="Dictionary"/> with two items:
        /// a key mapped to the toggle button's <see cref="Guid"/> which is used
        /// to retrieve the toggle button later for display updates, and a
        /// <see cref="PersonScheduleSignUpViewModel"/> which maps to the schedule.
        /// </para>
        /// </summary>
        /// <param name="parameter">The dictionary holding the toggle button key and the schedule.</param>
        /// <returns>A <see cref="Task"/> to await.</returns>
        private async Task SaveOrDeleteScheduleLegacy( object parameter )
        {
            var parameters = parameter as Dictionary<string, object>;

            if ( parameters == null )
            {
                return;
            }

            // A boxed Guid unboxes cleanly to Guid?, and any other value gives null, which the
            // next check rejects.
            var toggleButtonGuid = parameters.GetValueOrNull( "ToggleButtonGuid" ) as Guid?;
            var schedule = parameters.GetValueOrNull( "Schedule" ) as PersonScheduleSignUpViewModel;

            if ( !toggleButtonGuid.HasValue || schedule == null )
            {
                return;
            }

            var toggleButton = _toggleButtonReference.GetValueOrNull( toggleButtonGuid.Value );

            if ( toggleButton == null )
            {
                return;
            }

            // Bublups up from the ToggleButton. IsChecked is true when 
            // the ToggleButtonGroup is clicked, and false when it's selected
            if ( toggleButton.IsChecked )
            {
                await DisplayLocationPreferencePopupLegacy( schedule );
            }
            else
            {
                await DeleteScheduleLegacyAsync( schedule );
            }
        }

        /// <summary>
        /// Gets the sign up page view
        /// </summary>
        /// <param name="groupGuid">Person's Group</param>
        private async Task<View> GetSignUpPageViewLegacy( Guid? groupGuid )
        {
            var signupPageMainLayout = new StackLayout()
                .AddCssClass( "schedule-signup signup-container" );

            var parameters = new Dictionary<string, object> { { "GroupGuid", groupGuid } };

            var response = await InvokeBlockActionAsync<PersonScheduleSignUpData>( "GetAvailableScheduleData", parameters );

            if ( !response.IsSuccess || response.Data == null )
            {
                await ShowToastAsync( "There was an error getting the scheduling data.", ToastHelper.ToastDuration.Short );
                return null;
            }

            // Groups by the DateTimeOffset's own calendar date. Ordering by year, then month, then
            // day puts the groups in date order; schedules inside a group stay in the order the
            // server sent them.
            var groupedItemsByScheduledDate = response.Data.PersonScheduleSignups
                .GroupBy( s => s.ScheduledDateTime.Date ).OrderBy( s => s.Key.Date.Year ).ThenBy( s => s.Key.Date.Month ).ThenBy( s => s.Key.Date.Day );

            _toggleButtonReference = new Dictionary<Guid, ToggleButton>();

            // Add the group name
            signupPageMainLayout.Children.Add(
                new Label
                {
                    Text = response.Data.GroupName
                }.AddCssClass( "h1 signup-header" )
                );

            // "No available schedules" message
            if ( groupedItemsByScheduledDate.Count() == 0 )
            {
                signupPageMainLayout.Children.Add(
                    new Label
                    {
                        Text = "There are either no available schedules, or you don't meet the group requirements for scheduling."
                    }.AddCssClass( "no-available-schedules" )
                );
            }

            foreach ( var scheduleGroup in groupedItemsByScheduledDate )
            {
                var fieldContentLayout = new StackLayout().AddCssClass( "field-section" );

                fieldContentLayout.Children.Add( new Label { Text = scheduleGroup.Key.Date.ToString( "dddd, MMMM d, yyyy" ) }.AddCssClass( "h4 signup-date-title" ) );

                // Schedules on the same day that share a time of day collapse to the first one,
                // giving one button per time.
                var pageToUse = scheduleGroup.GroupBy( s => s.ScheduledDateTime.DateTime.TimeOfDay ).Select( x => x.First() );

                // Add in each of the toggle buttons for the date
                foreach ( var schedule in pageToUse )
                {
                    var toggleButton = new ToggleButton
                    {
                        Text = $"{schedule.ScheduledDateTime.DateTime:h:mmtt}",
                        Command = new AsyncCommand( SaveOrDeleteScheduleLegacy )
                    };

                    // A fresh key per button lets the command parameter refer back to that exact
                    // button in _toggleButtonReference.
                    var toggleButtonGuid = Guid.NewGuid();

                    // Track the guid and toggle button for updating.
                    toggleButton.CommandParameter = new Dictionary<string, object>
                    {
                        { "ToggleButtonGuid", toggleButtonGuid },
                        { "Schedule", schedule }
                    };
                    _toggleButtonReference.Add( toggleButtonGuid, toggleButton );

                    fieldContentLayout.Children.Add( toggleButton );
                }

                signupPageMainLayout.Children.Add( fieldContentLayout );
            }

            return signupPageMainLayout;
        }

        /// <summary>
        /// Makes the API call to save the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns></returns>
        private async Task SaveScheduleLegacyAsync( PersonScheduleSignUpViewModel schedule )
        {
            var parameters = new Dictionary<string, object> { { "Schedule", schedule } };

            var response = await InvokeBlockActionAsync( "SaveSchedule", parameters );

            if ( !response.IsSuccess && response.StatusCode == HttpStatusCode.BadRequest )
            {
                // Display a helpful message if the user is not eligible to 
                // schedule because of the group's requirements
                await ShowToastAsync( response.ErrorMessage, ToastHelper.ToastDuration.Short );
                return;
            }
            else if ( !response.IsSuccess )
            {
                await ShowToastAsync( "There was an unexpected error when saving your schedule.", ToastHelper.ToastDuration.Short );
                return;
            }

            await ShowToastAsync( "Successfully saved the schedule.", ToastHelper.ToastDuration.Short );
        }

        /// <summary>
        /// Makes the API call to delete the schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns></returns>
        private async Task DeleteScheduleLegacyAsync( PersonScheduleSignUpViewModel schedule )
        {
            var parameters = new Dictionary<string, object> { { "Schedule", schedule } };

            var response = await InvokeBlockActionAsync( "DeleteSchedule", parameters );

            // BadRequest errors show the server's message; any other failure shows a general error.
            if ( !response.IsSuccess && response.StatusCode == HttpStatusCode.BadRequest )
            {
                // Display a helpful message if the user is not eligible to 
                // schedule because of the group's requirements
                await ShowToastAsync( response.ErrorMessage, ToastHelper.ToastDuration.Short );
                return;
            }
            else if ( !response.IsSuccess )
            {
                await ShowToastAsync( "There was an unexpected error when deleting your schedule.", ToastHelper.ToastDuration.Short );
                return;
            }

            await ShowToastAsync( "Successfully removed from the schedule.", ToastHelper.ToastDuration.Short );
        }

        #endregion

        #region Bindable Models

        /// <summary>
        /// View model to communicate between the content page and an item template.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            public bool IsLocationSchedulingEnabled
            {
                get => GetValue<bool>( nameof( IsLocationSchedulingEnabled ) );
                set => SetValue( value, nameof( IsLocationSchedulingEnabled ) );
            }

            public string GroupName
            {
                get => GetValue<string>( nameof( GroupName ) );
                set => SetValue( value, nameof( GroupName ) );
            }

            public Guid? SelectedGroup { get; set; }

            public Guid? SelectedLocationPreference { get; set; }

            public GetLandingPageContentViewModel LandingPageContentViewModel { get; set; }

            public int StartWeekIndex { get; set; }

            public int EndWeekIndex { get; set; }

            public List<IScheduleSignUpItem> ScheduleGroups
            {
                get => GetValue<List<IScheduleSignUpItem>>( nameof( ScheduleGroups ) );
                set => SetValue( value, nameof( ScheduleGroups ) );
            }

            public bool IsLoadingMore { get; set; }

            /// <summary>
            /// HasMore starts true so the first GetSignUpData call passes its guard.
            /// </summary>
            public bool HasMore { get; set; } = true;
        }

        /// <summary>
        /// One schedule time in the newer list. Its people-needed count is derived from its
        /// locations minus the sign-ups this device has added or removed.
        /// </summary>
        private class GroupScheduleSignUpBagBindable : ViewModelBindableObject, IScheduleSignUpItem
        {
            public bool ShouldDisplay
            {
                // Visible while pinned or while people are still needed. Setting false removes the
                // pin, so visibility falls back to PeopleNeeded above zero.
                get => _keepViewVisible ? _keepViewVisible : PeopleNeeded > 0;
                set => _keepViewVisible = value;
            }

            private bool _keepViewVisible;

            public Guid ScheduleGuid
            {
                get => GetValue<Guid>( nameof( ScheduleGuid ) );
                set => SetValue( value, nameof( ScheduleGuid ) );
            }

            public bool IsSaved
            {
                get => GetValue<bool>( nameof( IsSaved ) );
                set => SetValue( value, nameof( IsSaved ) );
            }

            public Guid? LocationGuid { get; set; }

            public DateTimeOffset ScheduledDateTime { get; set; }

            /// <summary>
            /// Any location with zero capacity makes this false. Otherwise it adds up the remaining
            /// room of every location that is not full and returns true once
            /// ScheduledWithoutLocation reaches that total. For example, capacity 5 with 3
            /// scheduled plus a full location of 4 leaves 2, so a ScheduledWithoutLocation of 2
            /// gives true.
            /// </summary>
            public bool MaxScheduledAcrossAllLocations
            {
                get
                {
                    // If any location has no capacity count, then people cannot be scheduled
                    // anywhere. This is not allowed.
                    if ( Locations.Where( l => l.MaximumCapacity == 0 ).Any() )
                    {
                        return false;
                    }

                    var maxCapacity = 0;
                    foreach ( var location in Locations )
                    {
                        if ( !location.MaxScheduled )
                        {
                            maxCapacity += ( location.MaximumCapacity - location.ScheduledAtLocation );
                        }
                    }

                    if ( ScheduledWithoutLocation >= maxCapacity )
                    {
                        return true;
                    }

                    return false;

                }
            }

            public int ScheduledWithoutLocation
            {
                get => GetValue<int>( nameof( ScheduledWithoutLocation ) );
                // The change notices are raised for PeopleNeeded and ShouldDisplay because both
                // are computed from this count and have no backing value of their own.
                set
                {
                    SetValue( value, nameof( ScheduledWithoutLocation ) );
                    OnPropertyChanged( nameof( PeopleNeeded ) );
                    OnPropertyChanged( nameof( ShouldDisplay ) );
                }
            }

            public int PeopleNeeded
            {
                get
                {
                    // The result is clamped at zero. Locations needing 2 and 1 with a
                    // ScheduledWithoutLocation of 4 would give -1, which is returned as 0.
                    var computed = Locations.Sum( l => l.PeopleNeeded ) - ScheduledWithoutLocation;

                    return computed < 0 ? 0 : computed;
                }
            }

            /// <summary>
            /// IsSaved and LocationGuid are not copied, so every new item starts unsaved with no
            /// chosen location. Locations keep the server's order; LocationOrder is copied but not
            /// used for sorting.
            /// </summary>
            public static GroupScheduleSignUpBagBindable CopyFromBag( GroupScheduleSignUpBag bag )
            {
                return new GroupScheduleSignUpBagBindable
                {
                    ScheduleGuid = bag.ScheduleGuid,
                    ScheduledWithoutLocation = bag.ScheduledWithoutLocation,
                    Locations = bag.Locations.Select( GroupScheduleSignUpLocationBagBindable.CopyFromBag ).ToList(),
                    ScheduledDateTime = bag.ScheduledDateTime,
                };
            }

            public List<GroupScheduleSignUpLocationBagBindable> Locations { get; set; } =
                [];
        }

        internal class GroupScheduleSignUpLocationBagBindable : ViewModelBindableObject, IScheduleSignUpItem
        {
            public Guid LocationGuid { get; set; }

            public string LocationName { get; set; }

            public int LocationOrder { get; set; }

            public int MaximumCapacity { get; set; }

            public int ScheduledAtLocation { get; set; }

            /// <summary>
            /// A capacity of zero gives false. Otherwise the location is full once
            /// ScheduledAtLocation reaches capacity, so 4 of 4 gives true.
            /// </summary>
            public bool MaxScheduled
            {
                get
                {
                    if ( MaximumCapacity == 0 )
                    {
                        return false;
                    }

                    return ScheduledAtLocation >= MaximumCapacity;
                }
            }

            public int PeopleNeeded { get; set; }

            public static GroupScheduleSignUpLocationBagBindable CopyFromBag( GroupScheduleSignUpLocationBag bag )
            {
                return new GroupScheduleSignUpLocationBagBindable
                {
                    LocationGuid = bag.LocationGuid,
                    LocationName = bag.LocationName,
                    ScheduledAtLocation = bag.ScheduledAtLocation,
                    PeopleNeeded = bag.PeopleNeeded,
                    LocationOrder = bag.LocationOrder,
                    MaximumCapacity = bag.MaximumCapacity
                };
            }
        }

        /// <summary>
        /// Filler object for the collection view that displaces and groups
        /// the scheduled groups by date.
        /// </summary>
        public class ScheduleSignUpHeader : IScheduleSignUpItem
        {
            public DateTimeOffset ScheduledDateTime { get; set; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read from the page query string on every use. It falls back to 3 weeks when the value is
        /// missing or not an integer.
        /// </summary>
        private int WeekLoadSize => RockPageView.QueryStringParams.GetValueOrNull( "WeekLoadSize" ).AsIntegerOrNull() ?? 3;

        /// <summary>
        /// Only schedule items with at least one location needing people turn the flag on. Headers
        /// and empty lists give false.
        /// </summary>
        private bool IsLocationSchedulingEnabled( IEnumerable<IScheduleSignUpItem> items )
        {
            foreach ( var item in items )
            {
                if ( item is ScheduleSignUpHeader )
                {
                    continue;
                }

                if ( item is GroupScheduleSignUpBagBindable bag && bag.Locations.Any( location => location.PeopleNeeded > 0 ) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shared by the bindings, the paging logic and the save and delete handlers; it is created
        /// once in the constructor.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// Zero gives an empty suffix, so cells with no need show only the time. Any other count
        /// gives a bracketed "needed" note, with "person" pluralized when the count is above one.
        /// </summary>
        private IValueConverter _peopleNeededTextConverter = new CustomValueConverter<int, string>( i => i == 0 ? "" : $"({i} {"person".PluralizeIf( i > 1 )} needed)" );

        #endregion
    }
}
