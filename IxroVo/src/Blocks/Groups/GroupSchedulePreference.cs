/*
 * Lets a signed-in person view and change their scheduling preferences for one group, talking to
 * the server through named block actions. On load it either renders landing XAML sent by the
 * server or, when the server asks to skip it, loads one group's preferences and shows the
 * preference layout. That layout has three pickers bound two-way to the private view model, and a
 * property-changed handler saves each change as it happens. Below them is a card listing schedule
 * and location assignment preferences, which can be added through a cover sheet or deleted after a
 * confirmation sheet. The handler is detached before server data is copied into the view model and
 * attached again after the layout is built, so loaded values are never saved straight back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels.Groups;
using IconButton = IxroVo.UI.Views.IconButton;

using DatePicker = IxroVo.Cms.DatePicker;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// The public view model's SchedulePreference commands lead into the preference flow. The
    /// private InternalViewModel holds the values of whichever group is shown, the cover sheet's
    /// location picker is kept in a field, and fetched location lists are cached per schedule for
    /// the life of the block.
    /// </summary>
    [BlockTypeGuid( "F6D0A258-F97E-4561-B881-ACBF985F89DC" )]
    public class GroupSchedulePreference : BlockBase<Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference.Configuration, IxroVo.ViewModels.Groups.GroupSchedulePreferenceViewModel>
    {
        #region Fields

        /// <summary>
        /// The internal view model for this page.
        /// </summary>
        private InternalViewModel _viewModel;

        /// <summary>
        /// For caching the location preferences displayed on the cover sheet.
        /// </summary>
        private Dictionary<Guid, List<ListItemViewModel>> _cachedLocationPreferences;

        /// <summary>
        /// The location picker on the cover sheet
        /// </summary>
        private Picker _locationPicker;

        #endregion

        #region Constructor

        /// <summary>
        /// Both SchedulePreference commands run ShowPreferencesAsync, so either one, given a group
        /// guid as its parameter, loads and shows that group's preferences.
        /// </summary>
        public GroupSchedulePreference()
        {
            ViewModel.SchedulePreference = new SchedulePreferenceViewModel
            {
                ShowPreferences = new Commands.AsyncCommand( ShowPreferencesAsync )
            };

            ViewModel.SchedulePreference.PushToPreferencePage = new Commands.AsyncCommand( ShowPreferencesAsync );

            // No property-changed handler is attached here; ConfigurePreferenceContent attaches it
            // once the pickers have been bound.
            _viewModel = new InternalViewModel();
            _cachedLocationPreferences = new Dictionary<Guid, List<ListItemViewModel>>();
        }

        #endregion

        #region Lifecycle Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // With no current person, a notice replaces the content and no block action is called.
            if ( AppState.Current.CurrentPerson == null )
            {
                var notLoggedInNotification = new NotificationBox
                {
                    Text = "Please log in to view your scheduling data."
                };

                Content = notLoggedInNotification;

                return;
            }

            // Get page content.
            var result = await GetInitialDataAsync();

            // A null result means GetInitialDataAsync has already replaced Content with a warning,
            // so there is nothing more to do.
            if ( result == null )
            {
                return;
            }

            // The landing content is skipped only when SkipPage is set and a group guid came with
            // it; SkipPage without a guid falls through to rendering the XAML.
            if ( result.SkipPage && result.GroupGuid.HasValue )
            {
                // If there's only 1 group, or the block has a group configured, skip the content and go directly to the preferences content.
                await GetGroupPreferenceDataAsync( result.GroupGuid.Value );
                // This runs even when the preference fetch failed and only showed a toast, so the
                // layout is then built from whatever values the view model already holds.
                ConfigurePreferenceContent();
            }
            else
            {
                // GetXamlView returns null for blank content, which leaves the block empty.
                Content = GetXamlView( result.Content );
            }
        }

        /// <summary>
        /// Gets the landing page content and processes the result.
        /// </summary>
        /// <returns></returns>
        private async Task<GetLandingPageContentViewModel> GetInitialDataAsync()
        {
            var result = await InvokeBlockActionAsync<GetLandingPageContentViewModel>( "GetLandingContent" );

            // A failed call and a successful call with no data are treated alike; the server's
            // error message is shown when there is one.
            if ( !result.IsSuccess || result.Data == null )
            {
                Content = new NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = result.ErrorMessage ?? "Could not display the scheduling data."
                };

                // Null tells OnLoadAsync that Content has already been set to the warning.
                return null;
            }

            return result.Data;
        }

        /// <summary>
        /// Gets the content for the preferences page.
        /// </summary>
        /// <param name="groupGuid">Used to get the specific preferences for this group.</param>
        /// <returns></returns>
        private async Task GetGroupPreferenceDataAsync( Guid groupGuid )
        {
            // Unregister the event.
            _viewModel.PropertyChanged -= InternalViewModel_PropertyChanged;

            // The preferences returned are specific to this group.
            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = groupGuid
            };

            var result = await InvokeBlockActionAsync<GetPreferencePageContentViewModel>( "GetPreferencesContent", parameters );

            // On failure the view model keeps its earlier values, including the previous
            // GroupGuid, and the caller still rebuilds the layout.
            if ( !result.IsSuccess || result.Data == null )
            {
                await ShowToastAsync( "There was an error getting your group content.", ToastHelper.ToastDuration.Short );
                return;
            }

            // Each of these assignments raises PropertyChanged. Because the handler was removed at
            // the top of this method, copying server values in does not trigger a save. The values
            // are turned into strings so they can match picker item values; for example, an offset
            // of 3 becomes "3", which selects "3 days before".
            _viewModel.GroupGuid = groupGuid;
            _viewModel.SelectedScheduleValue = result.Data.SelectedSchedule.ToStringSafe();
            _viewModel.ReminderFrequencyValue = result.Data.SelectedOffset.ToStringSafe();
            _viewModel.ScheduleStartDate = result.Data.SelectedStartDate;
            // ScheduleTemplates and the assignment list are only read when
            // ConfigurePreferenceContent builds the layout, which is why each reload rebuilds it.
            _viewModel.ScheduleTemplates = result.Data.ListItems;
            _viewModel.AssignmentScheduleAndLocations = result.Data.AssignmentScheduleAndLocations;
        }

        /// <summary>
        /// Shows the preferences content in the cover sheet.
        /// </summary>
        /// <param name="parameter"> The group guid.</param>
        private async Task ShowPreferencesAsync( object parameter )
        {
            // The command parameter is turned into a string and parsed as a Guid. Any parameter
            // that does not give a Guid shows an error toast and makes no server call.
            if ( parameter.ToStringSafe()?.AsGuidOrNull() is Guid groupGuid)
            {
                await GetGroupPreferenceDataAsync( groupGuid );
                ConfigurePreferenceContent();
            }
            else
            {
                await ShowToastAsync( "There was an error getting your preferences.", ToastHelper.ToastDuration.Short );
            }
        }

        /// <summary>
        /// Updates the group member preference.
        /// </summary>
        private async Task UpdatePreferencesAsync()
        {
            // The picker strings are converted back for the server: "7" becomes the integer 7, and
            // the schedule value becomes a Guid. A value that does not parse is sent as null.
            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = _viewModel.GroupGuid,
                ["ReminderOffset"] = _viewModel.ReminderFrequencyValue.AsIntegerOrNull(),
                ["ScheduleTemplateGuid"] = _viewModel.SelectedScheduleValue.AsGuidOrNull(),
                ["StartDate"] = _viewModel.ScheduleStartDate
            };

            // Runs once for each qualifying property change, so every saved value sends the full
            // set of four values.
            var result = await InvokeBlockActionAsync( "SaveGroupMemberSchedule", parameters );

            if ( !result.IsSuccess )
            {
                await ShowToastAsync( "There was an unexpected error when updating your preferences.", ToastHelper.ToastDuration.Short );
                return;
            }

            await ShowToastAsync( "Successfully updated your preferences.", ToastHelper.ToastDuration.Short );
        }

        #endregion

        #region Xaml Generators

        /// <summary>
        /// Sets the preference layout as the content of the block.
        /// </summary>
        private void ConfigurePreferenceContent()
        {
            // Row 0 holds the preference fields and row 1 holds the assignments section.
            var mainLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            }.AddCssClass( "gap-row-24" );

            // Without a row argument the container goes into row 0.
            mainLayout.Add( GetPreferenceFieldContainer() );
            mainLayout.Add( GetAssignmentsView(), row: 1 );

            // Replacing Content throws away the previous layout and its pickers, so on a reload
            // only the new bindings remain.
            Content = mainLayout;

            // Every caller runs GetGroupPreferenceDataAsync just before this method, and that
            // method removes the handler first, so the handler is never attached twice.
            _viewModel.PropertyChanged += InternalViewModel_PropertyChanged;
        }

        /// <summary>
        /// Returns the preference fields container
        /// </summary>
        /// <returns></returns>
        private View GetPreferenceFieldContainer()
        {
            var container = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            }.AddCssClass( "schedule-preference field-layout" );

            // Reminder Frequency.
            var reminderFrequencyPicker = new Picker
            {
                Label = "Send Reminders"
            }.AddCssClass( "reminder-frequency-picker" );

            // Gives fifteen choices with values "0" to "14", labelled "0 days before", "1 day
            // before", "2 days before", and so on; only 1 is left singular.
            for ( int i = 0; i < 15; i++ )
            {
                reminderFrequencyPicker.Items.Add( new PickerItem( $"{i} {"day".PluralizeIf( i != 1 )} before", i.ToString() ) );
            }

            // The two-way binding shows the stored offset as selected and writes the user's choice
            // back, which InternalViewModel_PropertyChanged then saves.
            reminderFrequencyPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( InternalViewModel.ReminderFrequencyValue ), mode: BindingMode.TwoWay, source: _viewModel ) );

            // Scheduler Assignment Template.
            var schedulePicker = new Picker
            {
                Label = "Current Schedule"
            }.AddCssClass( "schedule-picker" );

            // Add the default empty item.
            schedulePicker.Items.Add( new PickerItem() );

            // When there are no templates, the picker offers only the blank item.
            foreach ( var schedule in _viewModel.ScheduleTemplates ?? new List<ListItemViewModel>() )
            {
                schedulePicker.Items.Add( new PickerItem( schedule.Text, schedule.Value ) );
            }

            // The selected value is the template's Value string, which UpdatePreferencesAsync
            // parses to a Guid.
            schedulePicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( InternalViewModel.SelectedScheduleValue ), mode: BindingMode.TwoWay, source: _viewModel ) );

            // Start Date.
            var datePicker = new DatePicker
            {
                Label = "Start Date"
            }.AddCssClass( "start-date-picker" );
            
            // The converter sits between the view model's DateTimeOffset? and the picker's
            // SelectedDate, in both directions.
            datePicker.SetBinding( DatePicker.SelectedDateProperty, new Binding( nameof( InternalViewModel.ScheduleStartDate ), BindingMode.TwoWay, new DateTimeOffsetToDateTimeConverter(), source: _viewModel ) );

            // The order the fields are added here is the order they are shown in.
            container.Fields.Add( reminderFrequencyPicker );
            container.Fields.Add( schedulePicker );
            container.Fields.Add( datePicker );

            return container;
        }

        /// <summary>
        /// Returns the assignments list view.
        /// </summary>
        /// <returns></returns>
        private View GetAssignmentsView()
        {
            // Row 0 holds the heading and row 1 holds the card of assignments.
            var mainLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Star ),
                    new RowDefinition( GridLength.Auto )
                }
            }.AddCssClass( "gap-row-8" );

            // The title and subtitle stack in the left column, and the add button spans both rows
            // in the right column.
            var headingLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                }
            }.Row( 0 );

            var titleLabel = new Label
            {
                Text = "Preferences"
            }.Row( 0 ).Column( 0 ).AddCssClass( "h3 header-title title2 bold text-interface-strongest" );

            headingLayout.Add( titleLabel );

            var subHeadingLabel = new Label
            {
                Text = "Add or remove assignment preferences."
            }.Row( 1 ).Column( 0 ).AddCssClass( "text-sm header-subtext footnote text-interface-strong" );

            headingLayout.Add( subHeadingLabel );

            var addIconButton = IconButton.GetDefaultAddButton().Row( 0 ).RowSpan( 2 ).Column( 1 ).CenterVertical();

            // Opens the add-preference cover sheet for the group currently in the view model.
            addIconButton.Command = new Commands.AsyncCommand( ShowAssignmentCoverSheetAsync );

            headingLayout.Add( addIconButton );

            mainLayout.Add( headingLayout );

            var stackLayout = new VerticalStackLayout();

            // A null list counts as zero, so the empty-state message is shown.
            var assignmentsCount = _viewModel.AssignmentScheduleAndLocations?.Count ?? 0;

            if ( assignmentsCount > 0 )
            {
                for ( var i = 0; i < assignmentsCount; i++ )
                {
                    // Only the final item leaves out the divider; with 3 assignments, dividers
                    // follow the first two.
                    var isLast = i == assignmentsCount - 1;

                    var assignmentView = GetAssignmentItemView( _viewModel.AssignmentScheduleAndLocations[i], isLast );
                    stackLayout.Add( assignmentView );
                }
            }
            else
            {
                stackLayout.Add( new Label { Text = "You currently have no schedule assignment preferences." }.AddCssClass( "body text-interface-stronger" ) );
            }

            // The list, or the empty message, is wrapped in a card placed in row 1 of the section.
            var assignmentContainer = new StyledBorder
            {
                Content = stackLayout
            }.StyleDefaultCard().Row( 1 );

            mainLayout.Add( assignmentContainer );

            return mainLayout;
        }

        /// <summary>
        /// Returns the Xaml view of the assignment list item.
        /// </summary>
        /// <param name="viewModel">The assignment view model.</param>
        /// <param name="isLast">Determines whether this assignment item is last in the list.</param>
        /// <returns></returns>
        private View GetAssignmentItemView( AssignmentScheduleAndLocation viewModel, bool isLast )
        {
            // Row 0 is the schedule name, row 1 is the location, and row 2 holds the optional
            // divider.
            var layout = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                },
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            };

            // The row's text comes from the Text of both the schedule and the location list items.
            var scheduleLabel = new Label
            {
                Text = viewModel.ScheduleListItem.Text
            }.Row( 0 ).Column( 0 ).AddCssClass( "assignment-title title body text-interface-stronger bold" );

            layout.Add( scheduleLabel );

            var locationLabel = new Label
            {
                Text = viewModel.LocationListItem.Text
            }.Row( 1 ).Column( 0 ).AddCssClass( "assignment-detail text footnote text-interface-strong" );

            layout.Add( locationLabel );

            // The command captures this item's schedule and location Values, parsed with AsGuid,
            // so the delete removes exactly this pairing.
            var closeIcon = new Icon
            {
                IconClass = "times",
                Command = new Commands.AsyncCommand( async() => await DisplayConfirmDeleteActionSheetAsync( viewModel.ScheduleListItem.Value.AsGuid(), viewModel.LocationListItem.Value.AsGuid() ) ),
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "assignment-icon" ).Row( 0 ).RowSpan( 2 ).Column( 1 );

            layout.Add( closeIcon );

            // The divider spans both columns so it runs under the delete icon as well.
            if ( !isLast )
            {
                var divider = new Divider().Row( 2 ).ColumnSpan( 2 ).AddCssClass( "my-8" );
                layout.Add( divider );
            }

            return layout;
        }

        /// <summary>
        /// Show a confirm action sheet before deleting the selected preference.
        /// </summary>
        /// <param name="scheduleGuid">The guid of the schedule preference.</param>
        /// <param name="locationGuid">The guid of the location preference.</param>
        /// <returns></returns>
        private async Task DisplayConfirmDeleteActionSheetAsync( Guid scheduleGuid, Guid locationGuid )
        {
            // DisplayActionSheet returns the text of the tapped button. Only an exact "Delete"
            // goes on; "Cancel" or any other result does nothing.
            var delete = await Application.Current.MainPage.DisplayActionSheet( "Delete this schedule preference?", "Cancel", "Delete" );

            if ( delete == "Delete" )
            {
                await ConfirmDeleteAsync( scheduleGuid, locationGuid );
            }
        }

        /// <summary>
        /// Confirm deleting of the selected preference.
        /// </summary>
        /// <param name="scheduleGuid">The schedule guid to remove.</param>
        /// <param name="locationGuid">The location guid to remove.</param>
        /// <returns></returns>
        private async Task ConfirmDeleteAsync( Guid scheduleGuid, Guid locationGuid )
        {
            // An assignment is identified by the group together with the schedule and location
            // pair.
            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = _viewModel.GroupGuid,
                ["ScheduleGuid"] = scheduleGuid,
                ["LocationGuid"] = locationGuid
            };

            // Deletion goes through only after the action sheet has been confirmed.
            var result = await InvokeBlockActionAsync( "DeleteSpecificAssignmentSchedule", parameters );

            if ( !result.IsSuccess )
            {
                await ShowToastAsync( "There was an error deleting your preference.", ToastHelper.ToastDuration.Short );
                return;
            }

            await ShowToastAsync( "Successfully deleted your preference.", ToastHelper.ToastDuration.Short );
            // Only after a successful delete is the content fetched again and the layout rebuilt,
            // so the removed row disappears.
            await ReloadContentAsync();
        }

        /// <summary>
        /// Shows the cover sheet for adding an assignment.
        /// </summary>
        /// <returns></returns>
        private async Task ShowAssignmentCoverSheetAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = _viewModel.GroupGuid,
            };

            // Gets the schedules that may be added for this group; they fill the cover sheet's
            // schedule picker.
            var result = await InvokeBlockActionAsync<List<ListItemViewModel>>( "GetSpecificAssignmentSchedules", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                await ShowToastAsync( "There was an error getting the assignment schedules.", ToastHelper.ToastDuration.Short );
                return;
            }

            // The Save button runs SaveAssignmentPreference, which reads the selections that
            // GetAddAssignmentView's pickers write into the view model.
            await this.GetXamPage().ShowCoverSheetAsync( GetAddAssignmentView( result.Data ), new ShowCoverSheetParameters
            {
                SheetTitle = "Add Preference",
                PrimaryActionButton = new Button { Text = "Save", Command = new Commands.AsyncCommand( SaveAssignmentPreference ) }
            } );
        }

        /// <summary>
        /// Saves the selected schedule preference and location preference.
        /// </summary>
        /// <returns></returns>
        private async Task SaveAssignmentPreference()
        {
            // Both values come from the cover sheet pickers through their two-way bindings.
            var scheduleGuid = _viewModel.SelectedAssignmentSchedulePreferenceValue.AsGuidOrNull();
            var locationGuid = _viewModel.SelectedAssignmentLocationPreferenceValue.AsGuidOrNull();

            // The blank item, a value that does not parse, and Guid.Empty are all rejected. The
            // location is not checked and is sent as whatever AsGuidOrNull gives, which may be
            // null.
            if ( !scheduleGuid.HasValue || scheduleGuid == Guid.Empty )
            {
                await ShowToastAsync( "Please select a schedule.", ToastHelper.ToastDuration.Short );
                return;
            }

            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = _viewModel.GroupGuid,
                ["ScheduleGuid"] = scheduleGuid.Value,
                ["LocationGuid"] = locationGuid
            };

            var result = await InvokeBlockActionAsync( "SaveSpecificAssignmentSchedule", parameters );

            if ( !result.IsSuccess )
            {
                await ShowToastAsync( "There was an error while saving your preferences.", ToastHelper.ToastDuration.Short );
                return;
            }

            // The location picker lives inside the cover sheet, so it is used to find the sheet
            // and close it. This depends on GetAddAssignmentView having set _locationPicker when
            // the sheet was opened.
            await _locationPicker.DismissClosestCoverSheetAsync();
            await ShowToastAsync( "Successfully updated your preferences.", ToastHelper.ToastDuration.Short );
            // Reloads the content so the new assignment appears in the list.
            await ReloadContentAsync();
        }

        /// <summary>
        /// Reloads the block's preferences content.
        /// </summary>
        /// <returns></returns>
        private async Task ReloadContentAsync()
        {
            // This requires GroupGuid to have been set by an earlier successful
            // GetGroupPreferenceDataAsync; .Value on a null guid would throw.
            await GetGroupPreferenceDataAsync( _viewModel.GroupGuid.Value );
            ConfigurePreferenceContent();
        }

        /// <summary>
        /// Gets all the locations associated with the specified schedule.
        /// </summary>
        /// <param name="scheduleGuid">The schedule guid in which to get all its locations.</param>
        /// <returns></returns>
        private async Task<List<ListItemViewModel>> GetLocationsFromScheduleAsync( Guid scheduleGuid )
        {
            // A cache hit returns the same list instance with no server call. Entries are keyed
            // only by the schedule guid and are never removed.
            if ( _cachedLocationPreferences.ContainsKey( scheduleGuid ) )
            {
                return _cachedLocationPreferences[scheduleGuid];
            }

            var parameters = new Dictionary<string, object>
            {
                ["GroupGuid"] = _viewModel.GroupGuid,
                ["ScheduleGuid"] = scheduleGuid,
            };

            var result = await InvokeBlockActionAsync<List<ListItemViewModel>>( "GetGroupScheduleAssignmentLocations", parameters );

            // A failed fetch returns a new empty list and caches nothing, so choosing the same
            // schedule again retries. The picker is then cleared and left with no items at all.
            if ( !result.IsSuccess || result.Data == null )
            {
                return new List<ListItemViewModel>();
            }

            // Add the 'No Location Preference' option in the list. Usually, this is the selected item.
            var noPreferenceLocation = new ListItemViewModel { Text = "No Location Preference", Value = "0" };

            // The collection expression puts the no-preference entry first, then the server items.
            // For example, locations A and B become [No Location Preference, A, B].
            _cachedLocationPreferences.Add( scheduleGuid, [noPreferenceLocation, .. result.Data] );
            
            return _cachedLocationPreferences[scheduleGuid];
        }

        /// <summary>
        /// Returns the Xaml view for the assignment preferences picker.
        /// </summary>
        /// <param name="schedules">The list of schedules to set to the schedule picker.</param>
        /// <returns></returns>
        private View GetAddAssignmentView( List<ListItemViewModel> schedules )
        {
            var container = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            }.AddCssClass( "p-16" );

            // Schedules picker.
            var schedulesPicker = new Picker
            {
                Label = "Schedule",
                IsRequired = true
            };

            // The blank first item stands for "no schedule", which SaveAssignmentPreference
            // refuses to save.
            schedulesPicker.Items.Add( new PickerItem() );

            foreach ( var schedule in schedules )
            {
                schedulesPicker.Items.Add( new PickerItem( schedule.Text, schedule.Value ) );
            }

            // The two-way binding stores the chosen schedule Value in the view model for
            // SaveAssignmentPreference to read.
            schedulesPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( InternalViewModel.SelectedAssignmentSchedulePreferenceValue ), mode: BindingMode.TwoWay, source: _viewModel ) );

            // Picking a schedule triggers AssignmentSchedulePicker_PropertyChanged, which replaces
            // this sheet's location choices.
            schedulesPicker.PropertyChanged += AssignmentSchedulePicker_PropertyChanged;

            // Locations picker.
            var locationsPicker = new Picker
            {
                Label = "Location"
            };

            // Until a schedule is chosen, the only choice is the no-preference item, with the same
            // text and "0" value as the first cached entry.
            locationsPicker.Items.Add( new PickerItem("No Location Preference", "0") );

            locationsPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( InternalViewModel.SelectedAssignmentLocationPreferenceValue ), mode: BindingMode.TwoWay, source: _viewModel ) );

            // Set a local reference for this picker.
            _locationPicker = locationsPicker;

            // The schedule picker comes first and the location picker second.
            container.Fields.Add( schedulesPicker );
            container.Fields.Add( locationsPicker );

            return container;
        }


        #endregion

        #region Event Handlers

        /// <summary>
        /// Convert the XAML into a view
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private View GetXamlView( string content )
        {
            // Blank or whitespace content gives null rather than an empty view.
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                // The content is passed through WrapOuterXamlContent before it is parsed.
                var mergedXaml = content.WrapOuterXamlContent();

                return new ContentView().LoadFromXaml( mergedXaml );
            }
            catch ( Exception ex )
            {
                // A XAML error is shown as a notification view instead of being thrown out of
                // OnLoadAsync.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <summary>
        /// Runs when a property on the InternalViewModel is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InternalViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Only these three properties cause a save. GroupGuid is a plain auto-property, and
            // the lists and the cover sheet selections are left out, so picking values in the
            // sheet saves nothing until Save is tapped.
            if ( e.PropertyName == nameof( InternalViewModel.SelectedScheduleValue )
                || e.PropertyName == nameof( InternalViewModel.ReminderFrequencyValue )
                || e.PropertyName == nameof( InternalViewModel.ScheduleStartDate ) )
            {
                // Each qualifying change queues its own save, and the save is not awaited, so the
                // handler returns at once. Changing all three pickers sends three saves.
                Dispatcher.DispatchAsync( UpdatePreferencesAsync );
            }
        }

        /// <summary>
        /// Runs when the AssignmentSchedulePicker property changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssignmentSchedulePicker_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Other picker property changes are ignored.
            if ( e.PropertyName == nameof( Picker.SelectedValue ) )
            {
                // The blank item, or any value that does not parse as a Guid, returns early and
                // leaves the current location choices unchanged.
                var scheduleGuid = (sender as Picker).SelectedValue.AsGuidOrNull();

                if ( !scheduleGuid.HasValue )
                {
                    return;
                }

                // The async lambda is queued on the dispatcher, and the handler does not wait for
                // the fetch.
                Dispatcher.Dispatch( async () =>
                {
                    // The location picker is disabled while locations load and enabled again
                    // afterwards, whether they came from the cache or the server.
                    _locationPicker.IsEnabled = false;

                    // Get and cache the locations based on the selected schedule.
                    var locations = await GetLocationsFromScheduleAsync( scheduleGuid.Value ); 

                    _locationPicker.IsEnabled = true;

                    // Update the locations picker based on the selected schedule.
                    if ( locations != null )
                    {
                        // Clearing first stops locations from the previous schedule from
                        // lingering. A schedule with two locations ends up with three items,
                        // counting the no-preference entry.
                        _locationPicker.Items.Clear();

                        foreach ( var item in locations )
                        {
                            _locationPicker.Items.Add( new PickerItem( item.Text, item.Value ) );
                        }
                    }
                } );
            }
        }

        #endregion

        #region Internal ViewModel

        /// <summary>
        /// Internal View Model for this block
        /// </summary>
        class InternalViewModel : IxroVo.Utilities.ViewModelBindableObject
        {
            /// <summary>
            /// The group guid for the currently selected group.
            /// </summary>
            public Guid? GroupGuid { get; set; }

            /// <summary>
            /// The selected value of the reminder frequency picker.
            /// </summary>
            public string ReminderFrequencyValue
            {
                // Holds "0" to "14" from the reminder picker; it is sent to the server as the
                // integer ReminderOffset.
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The selected value for the schedule picker.
            /// </summary>
            public string SelectedScheduleValue
            {
                // Holds the selected schedule template's Value string, which is parsed to a Guid
                // when saved.
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The schedule start date.
            /// </summary>
            public DateTimeOffset? ScheduleStartDate
            {
                // Changing this through the date picker causes a save through
                // InternalViewModel_PropertyChanged.
                get => GetValue<DateTimeOffset?>();
                set => SetValue( value );
            }

            /// <summary>
            /// The list of available schedule templates.
            /// </summary>
            public List<ListItemViewModel> ScheduleTemplates
            {
                // Read once, when the schedule picker is built; setting it later does not change
                // the items of a picker that already exists.
                get => GetValue<List<ListItemViewModel>>();
                set => SetValue( value );
            }

            /// <summary>
            /// The list of available schedule and location assignments.
            /// </summary>
            public List<AssignmentScheduleAndLocation> AssignmentScheduleAndLocations
            {
                // Each entry becomes one row in the assignments card, showing its schedule and
                // location Text.
                get => GetValue<List<AssignmentScheduleAndLocation>>();
                set => SetValue( value );
            }

            /// <summary>
            /// The selected value for the location preference picker.
            /// </summary>
            public string SelectedAssignmentLocationPreferenceValue
            {
                // "0" stands for no location preference; otherwise it holds a location Value from
                // the cached list.
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The selected value for the schedule preference picker.
            /// </summary>
            public string SelectedAssignmentSchedulePreferenceValue
            {
                // Must parse as a non-empty Guid before SaveAssignmentPreference will send it.
                get => GetValue<string>();
                set => SetValue( value );
            }
        }

        #endregion
    }
}
