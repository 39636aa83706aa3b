using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Markup;
using Fluid;
using Microsoft.Maui.ApplicationModel.Communication;
using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Enums;
using IxroVo.ExtensionMethods;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels.Connection;

namespace IxroVo.Blocks.Connection
{
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ConnectionRequestDetailViewModel>
    {
        #region UI Builders

        /// <summary>
        /// Creates the view that will show the connection request's placement
        /// group requirements.
        /// </summary>
        /// <param name="requestViewModel">The request view model that contains the requirements.</param>
        /// <returns>A new <see cref="View"/> that represents the content of the requirements.</returns>
        private View GetPlacementGroupRequirementsView( RequestViewModel requestViewModel )
        {
            // The field is reset on every rebuild, even when the section is skipped below, so
            // checkbox views from an earlier render never carry over to a later save.
            _manualRequirements = new Dictionary<Guid, CheckBoxWithTitle>();

            // Check if there are any placement group requirements or if the
            // request has connected, and if true then bail on this section.
            if ( requestViewModel.PlacementGroupRequirements == null
                || !requestViewModel.PlacementGroupRequirements.Any()
                || requestViewModel.State == ConnectionState.Connected )
            {
                // Null tells the caller to leave out the requirements card entirely; a connected
                // request never shows requirements even when some are present.
                return null;
            }

            var manualRequirements = requestViewModel.PlacementGroupRequirements
                .Where( r => r.IsManual )
                .ToList();
            var calculatedRequirements = requestViewModel.PlacementGroupRequirements
                .Where( r => !r.IsManual )
                .ToList();

            // Build the main container for the requirements.
            var groupRequirements = new StackLayout
            {
                Spacing = 0
            }.AddCssClass( "group-requirements" );

            // Add the "Group Requirements" title for the card.
            groupRequirements.Children.Add( new Label
            {
                Text = "Group Requirements"
            }.AddCssClass( "title" ) );

            if ( manualRequirements.Any() )
            {
                foreach ( var requirement in manualRequirements )
                {
                    var view = new CheckBoxWithTitle
                    {
                        Text = requirement.Label,
                        IsChecked = requirement.MeetsGroupRequirement == MeetsGroupRequirement.Meets
                    }.AddCssClass( "group-manual-requirement" );

                    // Keyed by requirement Guid so the checked state can be read back per
                    // requirement; a duplicate Guid makes Dictionary.Add throw.
                    _manualRequirements.Add( requirement.Guid, view );

                    groupRequirements.Children.Add( view );
                }
            }

            // Add the group requirements that are calculated from request
            // attributes.
            foreach ( var requirement in calculatedRequirements )
            {
                var tag = new Tag
                {
                    Text = requirement.Label
                }.AddCssClass( "group-calculated-requirement" );

                // Colour priority: met is success, met with warning is warning, then an unmet
                // requirement that blocks adding the member is danger, and any other unmet one is
                // only info.
                if ( requirement.MeetsGroupRequirement == MeetsGroupRequirement.Meets )
                {
                    tag.Type = "success";
                }
                else if ( requirement.MeetsGroupRequirement == MeetsGroupRequirement.MeetsWithWarning )
                {
                    tag.Type = "warning";
                }
                else if ( requirement.MustMeetRequirementToAddMember )
                {
                    tag.Type = "danger";
                }
                else
                {
                    tag.Type = "info";
                }
                groupRequirements.Children.Add( tag );
            }

            return groupRequirements;
        }

        /// <summary>
        /// Creates the view that will show the connection request's activity log.
        /// </summary>
        /// <param name="requestViewModel">The request view model that contains the activities.</param>
        /// <returns>A new <see cref="View"/> that represents the content of the activities.</returns>
        private View GetRequestActivityView( RequestViewModel requestViewModel )
        {
            if ( requestViewModel.Activities == null || !requestViewModel.Activities.Any() )
            {
                // An empty ContentView rather than null is returned here, unlike the requirements
                // view, so callers can always add the result.
                return new ContentView();
            }

            // This modifies the behaviour of the connection requests detail block when using a XAML
            // layout from server.
            if ( AppState.Current.RockServerVersion < new Version( 1, 14, 1, 1 ) && requestViewModel.ActivityContent.IsNotNullOrWhiteSpace() )
            {
                // A parse failure in the server XAML becomes an inline notification box instead of
                // an exception, so the rest of the page still renders.
                try
                {
                    var xaml = requestViewModel.ActivityContent.WrapOuterXamlContent( "ContentView" );
                    return new ContentView().LoadFromXaml( xaml );
                }
                catch ( Exception ex )
                {
                    return ex.GetNotificationBox( "An error occurred trying to display this content." );
                }
            }

            var activities = new StackLayout
            {
                Spacing = 0
            };

            for ( int i = 0; i < requestViewModel.Activities.Count; i++ )
            {
                var activity = requestViewModel.Activities[i];
                // The last flag lets the item view drop the separator or connector below the final
                // activity; a list of one marks that single item as last.
                var last = i == requestViewModel.Activities.Count - 1;

                var activityView = GetActivityItemView( requestViewModel, activity, last );
                activities.Add( activityView );
            }

            var frame = new StyledBorderView
            {
                Content = activities
            }.AddCssClass( "request-activities-frame" )
            .StyleDefaultCard( false );

            // With the padding set to zero, each activity item controls its own spacing inside the
            // card; legacy style mode keeps the card's default padding.
            if ( !ApplicationDetails.UseLegacyStyleMode() )
            {
                // Override the frame paddings so we have more control over
                // the layout of the activities.
                frame.Padding( 0 );
            }

            var activitiesView = new StackLayout
            {
                new Label
                {
                    Text = "Activities"
                }.AddCssClass( "title activities-title title2 bold text-interface-stronger" )
            }.AddCssClass( "request-activites spacing-8" );

            activitiesView.Add( frame );

            return activitiesView;
        }

        /// <summary>
        /// Creates the view representing the action buttons available for this
        /// connection request.
        /// </summary>
        /// <param name="requestViewModel">The request view model that contains the button configuration.</param>
        /// <returns>A <see cref="View"/> that contains all the action buttons.</returns>
        private View GetRequestActionButtonsView( RequestViewModel requestViewModel )
        {
            var mainGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.Start
            }.AddCssClass( "gap-column-8 actions" );

            // Set the column spacing in legacy mode.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                // Legacy style mode does not apply the gap-column-8 class, so the 8-unit spacing
                // is set directly.
                mainGrid.ColumnSpacing = 8;
            }

            var editButton = new Button
            {
                Text = "Edit",
                HorizontalOptions = LayoutOptions.Start,
                CommandParameter = new InnerCommand
                {
                    Command = new AsyncCommand( StartEditAsync )
                },
                VerticalOptions = LayoutOptions.Start
            }.AddCssClass( "btn btn-primary btn-edit" )
            .Column( 0 );

            mainGrid.Add( editButton );

            var connectButton = new Button
            {
                Text = "Connect",
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = AppState.Current.RockServerVersion < new Version( 1, 16, 6, 0 )
                    || requestViewModel.ShowConnectButton
                    && requestViewModel.State != ConnectionState.Connected,
                CommandParameter = new InnerCommand
                {
                    Command = new AsyncCommand( MarkConnectedAsync )
                }
            }.AddCssClass( "btn btn-default connect-button" )
            .Column( 1 );

            mainGrid.Add( connectButton );

            // Column 3 sits after the star-width column 2, which pushes this button to the right
            // edge while Edit and Connect stay left.
            var addActivityButton = new Button
            {
                Text = "Add Activity",
                CommandParameter = new InnerCommand
                {
                    Command = new AsyncCommand( async () =>
                    {
                        // A null activity Guid opens the activity detail in create mode.
                        await ShowActivityDetailAsync( null, false );
                    } )
                }
            }.AddCssClass( "btn btn-default add-activity-button" )
            .Column( 3 );

            mainGrid.Add( addActivityButton );

            // Add the commands to each button. We do the actual command here in
            // the default bindings so we can properly de-bounce.
            if ( requestViewModel.IsEditable )
            {
                // Each button gets the shared _commonCommand, which runs the InnerCommand held in
                // its CommandParameter, so taps go through one de-bounced path; buttons without it
                // stay inert and are also disabled.
                addActivityButton.Command = _commonCommand;
                editButton.Command = _commonCommand;
            }
            else
            {
                editButton.IsEnabled = false;
                addActivityButton.IsEnabled = false;
            }

            if ( requestViewModel.CanConnect )
            {
                connectButton.Command = _commonCommand;
            }
            else
            {
                connectButton.IsEnabled = false;
            }

            return mainGrid;
        }

        /// <summary>
        /// Creates the view that represents the content being shown in edit
        /// mode for this connection request.
        /// </summary>
        /// <param name="editViewModel">The edit view model that contains the content.</param>
        /// <returns>A <see cref="View"/> that contains the editing user interface.</returns>
        private View GetEditContent( RequestEditViewModel editViewModel )
        {
            var stackLayout = new StackLayout().AddCssClass( "connection-request-detail-content connection-request-detail-edit-content" );

            var personDetailsView = GetPersonDetailsView( _requestViewModel, true );

            if ( personDetailsView != null )
            {
                stackLayout.Children.Add( personDetailsView );
            }

            // The view is kept in a field so SaveEditAsync can read its values; SaveEditAsync and
            // CancelEditAsync both clear it again.
            _editRequestView = new EditRequestView( editViewModel, GetMemberAttributesAsync );
            _editRequestView.ValidationFieldsChanged += EditRequestView_ValidationFieldsChanged;
            stackLayout.Children.Add( _editRequestView );

            _editRequestValidator = new Validator();
            stackLayout.Children.Add( _editRequestValidator );

            // The validator gets only the fields the edit view reports at this moment;
            // ValidationFieldsChanged is hooked above to handle fields that change later.
            foreach ( var field in _editRequestView.GetFieldsToValidate() )
            {
                _editRequestValidator.ControlsToValidate.Add( field );
            }

            return new IxroVo.Cms.ScrollView
            {
                IsBounceEnabled = false,
                Content = stackLayout
            };
        }

        #endregion

        #region Actions

        private async Task ProcessInnerCommandAsync( InnerCommand innerCommand )
        {
            // The wrapper lets one shared command run per-button async work, so de-bouncing lives
            // in a single place.
            await innerCommand.Command.ExecuteAsync( innerCommand.CommandParameter );
        }

        /// <summary>
        /// Calls the person associated with the connection request.
        /// </summary>
        private Task CallPersonAsync()
        {
            // This opens the dialer without awaiting, so the method finishes at once.
            PhoneDialer.Open( _requestViewModel.PersonMobileNumber );

            return Task.CompletedTask;
        }

        /// <summary>
        /// Sends a text message to the person associated with the connection request.
        /// </summary>
        private async Task MessagePersonAsync()
        {
            // The empty body opens the SMS composer with only the recipient filled in.
            await Sms.ComposeAsync( new SmsMessage( string.Empty, _requestViewModel.PersonMobileNumber ) );
        }

        /// <summary>
        /// Sends an email to the person associated with the connection request.
        /// </summary>
        private async Task EmailPersonAsync()
        {
            await Email.ComposeAsync( new EmailMessage
            {
                To = new List<string>
                {
                    _requestViewModel.PersonEmail
                }
            } );
        }

        /// <summary>
        /// Navigates to the person profile page for the requested person.
        /// </summary>
        /// <param name="personGuid">The <see cref="Guid"/> of the person to be viewed.</param>
        private async Task ViewPersonAsync( Guid personGuid )
        {
            // .Value throws when no profile page is configured.
            await AppState.Current.NavigateToPage( this.GetXamPage(),
                ViewModel.ConfigurationValues.PersonProfilePageGuid.Value,
                NavigateMode.Push,
                new Dictionary<string, string> {
                    { "PersonGuid", personGuid.ToString() }
                } );
        }

        /// <summary>
        /// Opens the group detail page for the requested group.
        /// </summary>
        /// <param name="groupGuid">The <see cref="Guid"/> of the group to be viewed.</param>
        private async Task ViewGroupAsync( Guid groupGuid )
        {
            // .Value throws when no group detail page is configured.
            await AppState.Current.NavigateToPage( this.GetXamPage(),
                ViewModel.ConfigurationValues.GroupDetailPageGuid.Value,
                NavigateMode.Push,
                new Dictionary<string, string> {
                    { "GroupGuid", groupGuid.ToString() }
                } );
        }

        /// <summary>
        /// Launches the desired workflow for the current connection request.
        /// </summary>
        /// <param name="parameter">The unique identifier of the connection workflow to launch.</param>
        private async Task LaunchWorkflowAsync( object parameter )
        {
            Guid connectionWorkflowGuid;

            // Any parameter that is not a boxed Guid, null included, ends the method silently with
            // no alert.
            if ( parameter is Guid )
            {
                connectionWorkflowGuid = ( Guid ) parameter;
            }
            else
            {
                return;
            }

            // Find the workflow type name for the confirmation message.
            var workflowType = _requestViewModel.WorkflowTypes
                .First( t => t.Guid == connectionWorkflowGuid );

            // The confirmation names both the workflow type and the person, so launching always
            // needs an explicit Yes.
            var confirm = await this.GetXamPage().DisplayAlert( "Launch Workflow", $"Launch the {workflowType.Name} workflow for {_requestViewModel.PersonFullName}?", "Yes", "No" );

            if ( !confirm )
            {
                return;
            }

            var parameters = GetDefaultParameters();
            parameters.Add( "connectionWorkflowGuid", connectionWorkflowGuid );
            var launchWorkflowResult = await InvokeBlockActionAsync<ConnectionWorkflowLaunchedViewModel>( "LaunchWorkflow", parameters );

            // Check if the operation failed.
            if ( launchWorkflowResult.IsError || launchWorkflowResult.Data == null )
            {
                await this.GetXamPage().DisplayAlert( "Error", launchWorkflowResult.ErrorMessage ?? "Unable to launch workflow.", "OK" );
                return;
            }

            // Check if there were any errors that occured while processing.
            if ( launchWorkflowResult.Data.Errors != null && launchWorkflowResult.Data.Errors.Any() )
            {
                await this.GetXamPage().DisplayAlert( "Error", "Workflow started but encountered errors.", "OK" );
                return;
            }

            // Check if the workflow needs user attention.
            if ( launchWorkflowResult.Data.HasActiveEntryForm )
            {
                if ( ViewModel.ConfigurationValues.WorkflowPageGuid.HasValue )
                {
                    // The final true argument is passed only for workflow entry navigation; the
                    // profile and group navigations leave it out.
                    await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.WorkflowPageGuid.Value, NavigateMode.Push, new Dictionary<string, string>
                    {
                        { "WorkflowGuid", launchWorkflowResult.Data.WorkflowGuid.ToStringSafe() }
                    }, true );
                }
                else
                {
                    await this.GetXamPage().DisplayAlert( "Workflow Launched", "The workflow needs further attention, but no workflow page is configured.", "OK" );
                }
            }
            else
            {
                await this.GetXamPage().DisplayAlert( "Workflow Launched", launchWorkflowResult.Data.Message ?? "The workflow has been started.", "OK" );
            }
        }

        /// <summary>
        /// Called from the activity detail screen. Validate and save the
        /// updated information to the server.
        /// </summary>
        /// <param name="popup">The activity detail screen with the user entered information.</param>
        /// <param name="activityGuid">The unique identifier of the existing activity or <c>null</c> if we are creating a new one.</param>
        private async Task ActivityDetailSaveAsync( ActivityDetailView popup, Guid? activityGuid )
        {
            // A missing connector stops the save before any server call; a missing activity type
            // is sent as Guid.Empty instead.
            if ( popup.ConnectorGuid == null )
            {
                await ToastHelper.ShowToastAsync( "An invalid connector was specified." );
                return;
            }

            var parameters = GetDefaultParameters();
            parameters.Add( "activity", new ActivityViewModel
            {
                ActivityTypeGuid = popup.ActivityTypeGuid ?? Guid.Empty,
                Note = popup.Note,
                ConnectorGuid = popup.ConnectorGuid
            } );
            parameters.Add( "activityGuid", activityGuid );

            RestServices.ActionResult<RequestViewModel> result;

            // Update the existing activity or add a new one.
            if ( activityGuid.HasValue )
            {
                result = await InvokeBlockActionAsync<RequestViewModel>( "UpdateActivity", parameters );
            }
            else
            {
                result = await InvokeBlockActionAsync<RequestViewModel>( "AddActivity", parameters );
            }

            if ( !result.IsSuccess || result.Data == null )
            {
                var message = result.ErrorMessage ?? "Could not save new activity.";

                // A 404 or 401 replaces any server message with a fixed one, so the user sees "not
                // found" or "not authorized" wording.
                if ( result.StatusCode == HttpStatusCode.NotFound )
                {
                    message = "The connection request was not found.";
                }
                else if ( result.StatusCode == HttpStatusCode.Unauthorized )
                {
                    message = "You are not authorized to edit this connection request.";
                }

                await this.GetXamPage().DisplayAlert( "Error", message, "OK" );
                return;
            }

            // The view is rebuilt from the returned request before the sheet closes, so the
            // activity list shows the saved change.
            ConfigureViewContent( result.Data );

            if ( CoverSheetHelper.IsSheetOpen )
            {
                await this.GetXamPage().Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Update the server to remove the activity as it relates to the
        /// connection request.
        /// </summary>
        /// <param name="activityGuid">The unique identifier of the activity to delete.</param>
        private async Task DeleteActivity( Guid activityGuid )
        {
            var parameters = GetDefaultParameters();
            parameters.Add( "activityGuid", activityGuid );
            // Null is sent when no person is signed in.
            parameters.Add( "currentPersonAliasId", AppState.Current.CurrentPerson?.PersonAliasId );

            var deleteActivityResult = await InvokeBlockActionAsync<RequestViewModel>( "DeleteActivity", parameters );

            if ( !deleteActivityResult.IsSuccess || deleteActivityResult.Data == null )
            {
                var message = deleteActivityResult.ErrorMessage ?? "Unable to delete that specific activity.";

                await this.GetXamPage().DisplayAlert( "Error", message, "OK" );
                return;
            }

            // This runs only when the server returned the updated request.
            ConfigureViewContent( deleteActivityResult.Data );
        }

        /// <summary>
        /// Show the action panel to handle deletion of the activity.
        /// </summary>
        /// <param name="activityGuid">The unique identifier of the existing activity or <c>null</c> if there is none.</param>
        private async Task ShowActivityDeleteActionPanelAsync( Guid? activityGuid )
        {
            if ( !activityGuid.HasValue )
            {
                return;
            }

            var deleteButtonText = "Delete";
            // This uses the application's main page rather than this block's page, unlike the
            // other alerts here.
            var result = await Application.Current.MainPage.DisplayActionSheet( "Delete this Activity?", "Cancel", deleteButtonText );

            // Cancel or tapping outside returns something other than the delete text, so nothing
            // is deleted.
            if ( result == deleteButtonText )
            {
                await DeleteActivity( activityGuid.Value );
            }
        }

        /// <summary>
        /// Starts the event edit. This will display the cover sheet with the
        /// edit controls and allow the user to make modifications.
        /// </summary>
        private async Task StartEditAsync()
        {
            var parameters = GetDefaultParameters();
            var startEditResult = await InvokeBlockActionAsync<RequestEditViewModel>( "GetRequestEditDetails", parameters );

            if ( !startEditResult.IsSuccess || startEditResult.Data == null )
            {
                var message = startEditResult.ErrorMessage ?? "Could not edit this connection request.";

                if ( startEditResult.StatusCode == HttpStatusCode.NotFound )
                {
                    message = "The connection request was not found.";
                }
                else if ( startEditResult.StatusCode == HttpStatusCode.Unauthorized )
                {
                    message = "You are not authorized to view this connection request.";
                }

                await this.GetXamPage().DisplayAlert( "Error", message, "OK" );
                return;
            }

            // Edit details come fresh from the server each time rather than from the displayed
            // request, so the form shows current values.
            var content = GetEditContent( startEditResult.Data ).AddCssClass( "connection-request-detail-layout p-16" );
            var showCoverSheetParameters = new ShowCoverSheetParameters
            {
                SheetTitle = "Edit Request",
                PrimaryActionButton = new Button
                {
                    Text = "Done",
                    Command = _commonCommand,
                    CommandParameter = new InnerCommand
                    {
                        Command = new AsyncCommand( SaveEditAsync )
                    }
                },
                SecondaryActionButton = new Button
                {
                    Text = "Cancel",
                    Command = _commonCommand,
                    CommandParameter = new InnerCommand
                    {
                        Command = new AsyncCommand( CancelEditAsync )
                    }
                }
            };

            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), content, showCoverSheetParameters );
        }

        /// <summary>
        /// Handles the save action from the edit content.
        /// </summary>
        private async Task SaveEditAsync()
        {
            // A failed validation leaves the sheet open with the entered values so the user can
            // correct them.
            if ( !_editRequestValidator.Validate().IsValid )
            {
                return;
            }

            var requestDetails = _editRequestView.GetValues();
            var parameters = GetDefaultParameters();

            parameters.Add( "requestDetails", requestDetails );

            var updateRequestResult = await InvokeBlockActionAsync<RequestViewModel>( "UpdateRequest", parameters );

            if ( !updateRequestResult.IsSuccess || updateRequestResult.Data == null )
            {
                var message = updateRequestResult.ErrorMessage ?? "Could not save the connection request.";

                if ( updateRequestResult.StatusCode == HttpStatusCode.NotFound )
                {
                    message = "The connection request was not found.";
                }
                else if ( updateRequestResult.StatusCode == HttpStatusCode.Unauthorized )
                {
                    message = "You are not authorized to edit this connection request.";
                }

                await this.GetXamPage().DisplayAlert( "Error", message, "OK" );
                return;
            }

            // The edit references are cleared only after a successful save, so after a server
            // error the form stays usable for a retry.
            _editRequestView = null;
            _editRequestValidator = null;

            if ( CoverSheetHelper.IsSheetOpen )
            {
                await this.GetXamPage().Navigation.PopModalAsync();
            }

            // Here the sheet is popped before the rebuild, the reverse of ActivityDetailSaveAsync,
            // so the detail view is rebuilt with the sheet already gone.
            ConfigureViewContent( updateRequestResult.Data );
        }

        /// <summary>
        /// Handles the cancel action from the edit content.
        /// </summary>
        private Task CancelEditAsync()
        {
            _editRequestView = null;
            _editRequestValidator = null;

            if ( CoverSheetHelper.IsSheetOpen )
            {
                // The pop is not awaited, so the rebuild below runs while the sheet is still
                // closing.
                this.GetXamPage().Navigation.PopModalAsync();
            }

            // Cancel shows the last request loaded from the server again, discarding every unsaved
            // edit.
            ConfigureViewContent( _requestViewModel );

            return Task.CompletedTask;
        }
        #endregion
    }
}
