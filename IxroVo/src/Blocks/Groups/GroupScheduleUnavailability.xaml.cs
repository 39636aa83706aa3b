/*
 * Shows the person's group scheduling data as server-built XAML and lets them add or delete
 * unavailability periods for themselves and their family. ConfigureContent calls the "GetContent"
 * block action, renders the returned XAML and caches the groups, family members and
 * description-required flag that the add sheet needs, so it must complete successfully before
 * ShowAddUnavailabilityView runs. The sheet's controls are kept in fields so SubmitUnavailability
 * can validate them and send their values to "AddScheduleUnavailability" when Done is tapped. Each
 * delete attempt reloads the content afterwards, and an add reloads it only when it succeeds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Constants;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.Utilities;
using IxroVo.ViewModels.Groups;
using Rock.Common.Mobile.Blocks.Groups.GroupScheduleUnavailability;
using Rock.Common.Mobile.ViewModel;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// Block for scheduling unavailability for the current person and their family members.
    /// </summary>
    [BlockTypeGuid( "AEFF246D-A514-4D46-801E-D717E1D1D209" )]
    public class GroupScheduleUnavailability : BlockBase<Rock.Common.Mobile.Blocks.Groups.GroupScheduleUnavailability.Configuration, GroupScheduleUnavailabilityViewModel>
    {
        #region Fields

        /// <summary>
        /// Built fresh each time the sheet opens; SubmitUnavailability calls Validate on it, so the
        /// sheet must have been shown first.
        /// </summary>
        private Validator _validationSummary;

        /// <summary>
        /// Replaced on every opening of the sheet, so it always holds the layout of the most recent
        /// sheet.
        /// </summary>
        private StackLayout _popupStackLayout;

        /// <summary>
        /// The list of group view models to select from when scheduling an unavailability.
        /// </summary>
        private List<ListItemViewModel> _groupsInformation;

        /// <summary>
        /// The list of family member view models to select from when scheduling an unavailability.
        /// </summary>
        private List<ListItemViewModel> _familyInformation;

        /// <summary>
        /// Whether or not the description field is required in the popup.
        /// </summary>
        private bool _isDescriptionRequired;

        /// <summary>
        /// Together with the four controls below, reassigned on each opening; SubmitUnavailability
        /// reads the values of whichever sheet was built last.
        /// </summary>
        private IxroVo.Cms.DatePicker _startDatePicker;

        private IxroVo.Cms.DatePicker _endDatePicker;

        private TextEditor _descriptionTextEditor;

        private IxroVo.Cms.Picker _groupPicker;

        /// <summary>
        /// Its options carry each person's guid as a string, and its SelectedValues are sent as the
        /// PersonGuids parameter.
        /// </summary>
        private SwitchList _familyMemberCheckBoxList;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="GroupScheduleUnavailability" />.
        /// </summary>
        public GroupScheduleUnavailability()
        {
            // These commands are exposed to the server-provided XAML; the delete command expects
            // the attendance guid as its command parameter.
            ViewModel.ScheduleUnavailability = new ScheduleUnavailabilityViewModel()
            {
                PushScheduleUnavailabilityModal = new AsyncCommand( ShowAddUnavailabilityView ),
                DeleteScheduledUnavailability = new AsyncCommand( DeleteScheduledUnavailability )
            };
        }

        #endregion

        #region BlockBase Method

        protected override async Task OnLoadAsync()
        {
            await ConfigureContent();
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Loads the content when the page loads.
        /// </summary>
        private async Task ConfigureContent()
        {
            // A wrapper layout is used so the login notice and the loaded content both get the
            // same CSS class.
            var mainLayout = new StackLayout
            {
                Spacing = 0
            }.AddCssClass( "schedule-unavailability" );

            // Don't load if the user isn't logged in.
            if ( AppState.Current.CurrentPerson == null )
            {
                var notificationBox = new NotificationBox
                {
                    Text = "Please log in to view your scheduling data."
                };

                // Returning here leaves the cached group and family lists unset, so the add sheet
                // depends on a logged-in load having run first.
                mainLayout.Children.Add( notificationBox );
                Content = mainLayout;
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
            };

            // No parameters are needed, since the server works out the data for the current
            // person.
            var result = await InvokeBlockActionAsync<GetContentViewModel>( "GetContent", parametersRock );

            if ( !result.IsSuccess || result.Data == null )
            {
                // On failure the whole block shows a warning, and the cached lists keep whatever
                // values they held before.
                Content = new NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = result.ErrorMessage ?? "Could not display the scheduling data."
                };

                return;
            }

            // Blank content gives null here, and a XAML parse error gives a notification box
            // rather than an exception.
            var contentView = GetXamlView( result.Data.Content );
            mainLayout.Children.Add( contentView );
            Content = mainLayout;

            // Initialize variables
            _groupsInformation = result.Data.GroupInformation;
            _familyInformation = result.Data.FamilyMemberInformation;
            // The current person is appended last, after the family members returned by the
            // server, so they can also be chosen in the sheet.
            _familyInformation.Add( new ListItemViewModel()
            {
                Text = AppState.Current.CurrentPerson.FullName,
                Value = AppState.Current.CurrentPerson.Guid.ToStringSafe()
            } );
            // Read when the description editor is built, to set its IsRequired flag.
            _isDescriptionRequired = result.Data.IsDescriptionRequired;
        }

        /// <summary>
        /// Converts the specified string to a valid Xaml document and then
        /// creates a view from it.
        /// </summary>
        /// <param name="content">The content to convert and parse.</param>
        /// <returns>An instance of <see cref="View"/> or <c>null</c>.</returns>
        private View GetXamlView( string content )
        {
            // Blank content produces no view at all instead of an empty ContentView.
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                // The content is wrapped in an outer ContentView element so that it forms a
                // single-rooted XAML document LoadFromXaml can parse.
                var xaml = content.WrapOuterXamlContent( "ContentView" );

                return new ContentView().LoadFromXaml( xaml );
            }
            catch ( Exception ex )
            {
                // Parse failures are shown inline as a notification box, so a bad template does
                // not break the rest of the block.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Deletes the scheduled Unavailability record with the specified attendanceGuid.
        /// </summary>
        /// <param name="parameter">Parameter(s) to aid in the from function.</param>
        /// <returns></returns>
        private async Task DeleteScheduledUnavailability( object parameter )
        {
            // Any parameter that does not parse as a guid, including null, becomes null here.
            var attendanceGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( !attendanceGuid.HasValue )
            {
                // Even on invalid input the content is reloaded so the list shown matches the
                // server.
                await ShowToastAsync( "There was an unexpected error when deleting your schedule.", ToastHelper.ToastDuration.Short );
                await ConfigureContent();
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
                ["AttendanceGuid"] = attendanceGuid
            };

            var result = await InvokeBlockActionAsync( "DeleteScheduledUnavailability", parametersRock );

            // The attendanceGuid is null or empty - display the proper message.
            if ( !result.IsSuccess && result.StatusCode == HttpStatusCode.BadRequest )
            {
                // For a bad request the server's own error message is shown rather than a generic
                // one.
                await ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short );
                await ConfigureContent();
                return;
            }

            if ( !result.IsSuccess )
            {
                await ShowToastAsync( "There was an unexpected error when saving your schedule.", ToastHelper.ToastDuration.Short );
                await ConfigureContent();
                return;
            }

            await ShowToastAsync( "Successfully deleted the schedule exclusion.", ToastHelper.ToastDuration.Short );
            await ConfigureContent();
        }

        #endregion

        #region AddUnavailabilityPopup

        /// <summary>
        /// Shows the scheduling unavailability popup cover sheet.
        /// </summary>
        private async Task ShowAddUnavailabilityView()
        {
            // ScrollView resolves to IxroVo.Cms.ScrollView through the alias at the top, so long
            // forms can scroll inside the sheet.
            var scrollView = new ScrollView().AddCssClass( "schedule-unavailability-sheet p-16" );

            _popupStackLayout = new StackLayout();

            _startDatePicker = new IxroVo.Cms.DatePicker
            {
                Label = "Start Date",
                IsRequired = true,
            }.AddCssClass( "start-date-picker" );

            _endDatePicker = new IxroVo.Cms.DatePicker
            {
                Label = "End Date",
                IsRequired = true,
            }.AddCssClass( "end-date-picker" );

            _descriptionTextEditor = new TextEditor
            {
                Label = "Description",
                IsRequired = _isDescriptionRequired
            }.AddCssClass( "description-text-editor" );

            _groupPicker = new IxroVo.Cms.Picker
            {
                Label = "Group",
                IsRequired = true
            }.AddCssClass( "group-picker" );

            // This placeholder sits at index 0 with no value; SubmitUnavailability treats index 0
            // as "no specific group".
            _groupPicker.Items.Add( new PickerItem( "All Groups" ) );

            foreach ( var group in _groupsInformation )
            {
                _groupPicker.Items.Add( new PickerItem( group.Text, group.Value ) );
            }

            _familyMemberCheckBoxList = new SwitchList
            {
                Label = "Individuals",
                IsRequired = true,
            }.AddCssClass( "individualsCbl" );

            // Reverse reorders the cached list in place; on the first opening after a load, the
            // current person, appended last, becomes the first option.
            _familyInformation.Reverse();

            foreach ( var person in _familyInformation )
            {
                _familyMemberCheckBoxList.Options.Add( new Parameter()
                {
                    Name = person.Text,
                    Value = person.Value
                } );
            }

            // Only these five controls are checked; the description is enforced only when the
            // server marked it as required.
            _validationSummary = new Validator();
            _validationSummary.ControlsToValidate.Add( _startDatePicker );
            _validationSummary.ControlsToValidate.Add( _endDatePicker );
            _validationSummary.ControlsToValidate.Add( _familyMemberCheckBoxList );
            _validationSummary.ControlsToValidate.Add( _descriptionTextEditor );
            _validationSummary.ControlsToValidate.Add( _groupPicker );

            _popupStackLayout.Children.Add( new FieldContainer
            {
                Fields =
                {
                    _startDatePicker,
                    _endDatePicker,
                    _groupPicker,
                    _familyMemberCheckBoxList,
                    _descriptionTextEditor
                },
                FieldLayout = FieldLayout.Individual
            }.AddCssClass( "schedule-unavailability-popup-content field-container" )
             );

            _popupStackLayout.Children.Add( _validationSummary );

            scrollView.Content = _popupStackLayout;

            var contentPage = new ContentPage
            {
                Content = scrollView,
                Title = "Schedule Unavailability"
            };

            // The sheet closes only on a successful submit, so validation errors or server
            // failures leave it open for correction.
            await this.GetXamPage().ShowCoverSheetAsync( contentPage, new ShowCoverSheetParameters
            {
                SheetTitle = contentPage.Title,
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( async () =>
                    {
                        await SubmitUnavailability();
                    } )
                }
            } );
        }

        /// <summary>
        /// Submits the unavailability to Rock.
        /// </summary>
        private async Task SubmitUnavailability()
        {
            // Any exception inside is swallowed, leaving the sheet open with no message shown.
            try
            {
                // Required-field checks run first, so no request is sent while a required control
                // is empty.
                if ( !_validationSummary.Validate().IsValid )
                {
                    return;
                }

                // Reading .Value relies on validation having passed; an empty date would throw
                // InvalidOperationException, which the catch below swallows.
                if ( _startDatePicker.SelectedDate.Value > _endDatePicker.SelectedDate.Value )
                {
                    await ShowToastAsync( "Please make sure the start date precedes the end date.", ToastHelper.ToastDuration.Short );
                    return;
                }

                // The comparison includes the time of day, so if SelectedDate holds today at
                // midnight, it is earlier than Now and is rejected.
                if ( _startDatePicker.SelectedDate.Value < RockDateTime.Now )
                {
                    await ShowToastAsync( "Please make sure the start date is in the future.", ToastHelper.ToastDuration.Short );
                    return;
                }

                Guid? groupGuid = null;

                // Index 0 is the "All Groups" placeholder, so a null GroupGuid is sent for it. For
                // example, choosing the second item (index 1) sends that group's guid.
                if ( _groupPicker.SelectedIndex != 0 )
                {
                    groupGuid = _groupPicker.SelectedValueAsGuid;
                }

                // Dates are sent as DateTime values and PersonGuids as the selected guid strings
                // from the switch list.
                var parametersRock = new Dictionary<string, object>
                {
                    ["StartDate"] = _startDatePicker.SelectedDate.Value,
                    ["EndDate"] = _endDatePicker.SelectedDate.Value,
                    ["Description"] = _descriptionTextEditor.Text,
                    ["GroupGuid"] = groupGuid,
                    ["PersonGuids"] = _familyMemberCheckBoxList.SelectedValues
                };

                var result = await InvokeBlockActionAsync( "AddScheduleUnavailability", parametersRock );

                // On failure the sheet stays open so the user can retry without re-entering data.
                if ( !result.IsSuccess )
                {
                    await ShowToastAsync( "There was an unexpected error when saving your schedule.", ToastHelper.ToastDuration.Short );
                    return;
                }

                // Close the popup async cover sheet before showing the toast.
                if ( CoverSheetHelper.IsSheetOpen )
                {
                    // The sheet is popped only if it is still open, so that the modal stack is not
                    // popped when no sheet is shown.
                    await Navigation.PopModalAsync();
                }

                // The toast is shown after the sheet closes so that it appears over the block and
                // not over the dismissed sheet.
                await ShowToastAsync( "Successfully scheduled the exclusion.", ToastHelper.ToastDuration.Short );

                // Reload the UI.
                await ConfigureContent();
            }
            catch
            {
            }
        }

        #endregion

    }
}
