using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Collections.Generic;

using Microsoft.Maui.ApplicationModel;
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
using Rock.Common.Mobile.Blocks.Groups.GroupScheduleToolbox;

namespace IxroVo.Blocks.Groups
{
    /// <summary>
    /// Block for using the small group schedule toolbox.
    /// </summary>
    [BlockTypeGuid( "E00F3C6D-D007-4408-8A41-AD2A6AB29D6E" )]
    public class GroupScheduleToolbox : BlockBase<Rock.Common.Mobile.Blocks.Groups.GroupScheduleToolbox.Configuration, GroupScheduleToolboxViewModel>
    {
        #region Fields

        /// <summary>
        /// The internal view model that holds the selected decline reason.
        /// </summary>
        private InternalViewModel _viewModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="GroupScheduleToolbox" />.
        /// </summary>
        public GroupScheduleToolbox()
        {
            // The commands are wired here so the bound XAML content can invoke them through the
            // view model; the cover sheet's Done button reuses DeclineAttendAsync.
            ViewModel.ScheduleToolbox = new ScheduleToolboxViewModel()
            {
                ConfirmAttend = new AsyncCommand( ConfirmAttendAsync ),
                DeclineAttend = new AsyncCommand( DeclineAttendAsync ),
                PushScheduleConfirmModal = new AsyncCommand( ShowDeclineReasonCoverSheetAsync ),
                SetPending = new AsyncCommand( SetPendingAsync )
            };

            // Holds the decline reason picked on the cover sheet, which DeclineAttendAsync reads
            // when Done is pressed.
            _viewModel = new InternalViewModel();
        }

        #endregion

        #region BlockBase Method

        /// <summary>
        /// A signed-out user gets a notification and no request is made, since the schedule belongs
        /// to the current person.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Don't load if the user isn't logged in.
            if ( AppState.Current.CurrentPerson == null )
            {
                var notificationBox = new NotificationBox
                {
                    Text = "Please log in to view your scheduling data."
                };

                Content = notificationBox;
                return;
            }

            // When loading fails, data is null and ConfigureContent leaves the existing content
            // untouched.
            var data = await GetInitialDataAsync();

            // Load the content.
            ConfigureContent( data?.Content );
        }

        #endregion

        #region Data Methods

        /// <summary>
        /// Retrieves the initial data, such as lava template content and display information.
        /// </summary>
        /// <returns></returns>
        private async Task<GetContentViewModel> GetInitialDataAsync()
        {
            var result = await InvokeBlockActionAsync<GetContentViewModel>( "GetContent", new Dictionary<string, object> { } );

            // A failed call and a successful call with no data are treated alike: the user sees a
            // toast and callers get null.
            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error loading your scheduling data." );
                return null;
            }

            return result.Data;
        }

        #endregion

        #region UI Methods

        /// <summary>
        /// Render the content area based on the provided Xaml string.
        /// </summary>
        private void ConfigureContent( string content )
        {
            // Empty content keeps whatever is already shown rather than clearing the page.
            if ( content.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Parse the doucment with the Xaml markup extensions and 
            // create a View from it.
            var contentView = GetXamlView( content );
            // GetXamlView returns null only for blank content, so after the guard above this
            // normally holds; parse errors come back as a notification view.
            if ( contentView != null )
            {
                Content = contentView;
            }
        }

        /// <summary>
        /// Converts the specified string to a valid Xaml document and then
        /// creates a view from it.
        /// </summary>
        /// <param name="content">The content to convert and parse.</param>
        /// <returns>An instance of <see cref="View"/> or <c>null</c>.</returns>
        private View GetXamlView( string content )
        {
            if ( content.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                // The content is wrapped in a ContentView root so a fragment of several elements
                // still parses as one document.
                var xaml = content.WrapOuterXamlContent( "ContentView" );

                return new ContentView().LoadFromXaml( xaml );
            }
            catch ( Exception ex )
            {
                // A bad template shows an inline error box instead of throwing out of the load.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Presents the decline reason cover sheet and requests the necessary data.
        /// </summary>
        /// <param name="parameter">Parameter(s) to aid in the method function.</param>
        protected async Task ShowDeclineReasonCoverSheetAsync( object parameter )
        {
            // The parameter arrives from XAML as an object; anything that is not a Guid string
            // ends here without a message.
            var attendanceGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( !attendanceGuid.HasValue )
            {
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
                ["AttendanceGuid"] = attendanceGuid
            };

            // Get the content for the cover sheet.
            var result = await InvokeBlockActionAsync<GetConfirmDeclineViewModel>( "GetConfirmDeclineContent", parametersRock );

            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( RockError.GetMessageFromErrorCode( RockErrorCode.InvalidBlockActionRequest ) );
                return;
            }

            // Reasons come from block configuration, while whether one is required comes per
            // attendance from the server.
            var reasons = ViewModel.ConfigurationValues.DeclineReasons;
            var reasonRequired = result.Data.DeclineReasonRequired;

            var reasonView = GetDeclineReasonView( result.Data.Content, reasons, reasonRequired );

            // Done calls DeclineAttendAsync with this attendance Guid; the sheet is closed there,
            // not here.
            await this.GetXamPage().ShowCoverSheetAsync( reasonView, new ShowCoverSheetParameters
            {
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = new AsyncCommand( DeclineAttendAsync ),
                    CommandParameter = attendanceGuid
                }
            });
        }

        /// <summary>
        /// Confirms the selected Attendance record.
        /// </summary>
        /// <param name="parameter">Parameter(s) to aid in the from function.</param>
        /// <returns></returns>
        private async Task ConfirmAttendAsync( object parameter )
        {
            var attendanceGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( !attendanceGuid.HasValue )
            {
                await ToastHelper.ShowToastAsync( "There was an issue processing your request. Please try again or contact a church administrator." );
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
                ["AttendanceGuid"] = attendanceGuid
            };

            // Content is reloaded below even when the call fails, so the screen reflects the
            // server state either way.
            var result = await InvokeBlockActionAsync( "ConfirmAttend", parametersRock );

            if ( !result.IsSuccess )
            {
                // The toast is marshalled to the main thread because the command may resume off
                // it.
                await MainThread.InvokeOnMainThreadAsync( async () =>
                {
                    await ToastHelper.ShowToastAsync( "Something unexpected went wrong. Please try again." );
                } );
            }

            var data = await GetInitialDataAsync();

            // Load the content.
            ConfigureContent( data?.Content );
        }

        /// <summary>
        /// Declines the selected Attendance record.
        /// </summary>
        /// <param name="parameter">Parameter(s) to aid in the from function.</param>
        /// <returns></returns>
        public async Task DeclineAttendAsync( object parameter )
        {
            // Null when no reason was picked, or when the blank first picker item is selected; it
            // is sent as null in that case.
            var declineReasonGuid = _viewModel.SelectedDeclineReason;

            var attendanceGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( !attendanceGuid.HasValue )
            {
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
                ["AttendanceGuid"] = attendanceGuid,
                ["DeclineReasonGuid"] = declineReasonGuid
            };

            var result = await InvokeBlockActionAsync( "DeclineAttend", parametersRock );

            if ( !result.IsSuccess )
            {
                // A bad request leaves the cover sheet open so the user can correct the input,
                // such as picking a required reason.
                if ( result.StatusCode == HttpStatusCode.BadRequest )
                {
                    return;
                }

                // Other failures close the sheet before the toast so the message is not hidden
                // behind it.
                await Navigation.PopModalAsync();

                await ToastHelper.ShowToastAsync( RockError.GetMessageFromErrorCode( RockErrorCode.InvalidBlockActionRequest ) );

                return;
            }

            // Successfully declined attend.  Close cover sheet.
            await Navigation.PopModalAsync();

            var data = await GetInitialDataAsync();

            // Load the content.
            ConfigureContent( data?.Content );
        }

        /// <summary>
        /// Sets the content state to pending for the specified Attendance record.
        /// </summary>
        /// <param name="parameter">Parameter(s) to aid in the from function.</param>
        /// <returns></returns>
        private async Task SetPendingAsync( object parameter )
        {
            var attendanceGuid = parameter.ToStringSafe().AsGuidOrNull();

            if ( !attendanceGuid.HasValue )
            {
                await ToastHelper.ShowToastAsync( RockError.GetMessageFromErrorCode( RockErrorCode.InvalidBlockActionRequest ) );
                return;
            }

            var parametersRock = new Dictionary<string, object>
            {
                ["AttendanceGuid"] = attendanceGuid
            };

            var rockResult = await InvokeBlockActionAsync( "SetPending", parametersRock );

            // Unlike confirm, a failed set-pending skips the reload.
            if ( !rockResult.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( RockError.GetMessageFromErrorCode( RockErrorCode.InvalidBlockActionRequest ) );
                return;
            }

            var result = await GetInitialDataAsync();

            // Load the content.
            ConfigureContent( result?.Content );
        }

        #endregion

        #region DeclineReasonPopup

        /// <summary>
        /// Returns the view for the cover sheet that allows the user to select a decline reason.
        /// </summary>
        /// <param name="headerXaml">The Lava Xaml that is displayed above the reasons picker.</param>
        /// <param name="reasons">List of valid decline reasons.</param>
        /// <param name="reasonRequired">Indicates if the reason is required.</param>
        private View GetDeclineReasonView( string headerXaml, List<Rock.Common.Mobile.ViewModel.ListItemViewModel> reasons, bool reasonRequired )
        {
            var stackLayout = new StackLayout
            {
            }.AddCssClass( "spacing-24 decline-reason-sheet m-16" );

            if ( headerXaml.IsNotNullOrWhiteSpace() )
            {
                stackLayout.Add( GetXamlView( headerXaml ) );
            }

            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            };

            stackLayout.Add( fieldContainer );

            if ( reasons.Any() )
            {
                var declineReasonPicker = new IxroVo.Cms.Picker
                {
                    Label = "Decline Reason",
                    IsRequired = reasonRequired,
                };

                declineReasonPicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, new Binding( nameof( _viewModel.DeclineReasonSelectedValue ), source: _viewModel ) );
                fieldContainer.Fields.Add( declineReasonPicker );

                // The empty first item lets the picker start with no reason selected.
                declineReasonPicker.Items.Add( new PickerItem() );

                foreach ( var reason in reasons )
                {
                    declineReasonPicker.Items.Add( new PickerItem
                    {
                        Text = reason.Text,
                        Value = reason.Value
                    } );
                }
            }

            return stackLayout;
        }

        #endregion

        #region Support Classes

        class InternalViewModel : ViewModelBindableObject
        {
            public Guid? SelectedDeclineReason => DeclineReasonSelectedValue?.AsGuidOrNull();

            public string DeclineReasonSelectedValue
            {
                get
                {
                    return GetValue<string>();
                }
                set
                {
                    SetValue( value );
                    // SelectedDeclineReason is derived from this value, so its change is raised as
                    // well to keep bindings current.
                    OnPropertyChanged( nameof( SelectedDeclineReason ) );
                }
            }
        }

        #endregion

    }
}
