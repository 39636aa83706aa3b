/*
 * Builds the transfer cover sheet for a connection request, the row of contact buttons and the
 * read-only detail, attribute and workflow views of the request. ShowRequestTransferAsync fetches
 * transfer data from the server and GetConnectionTransferView turns it into a bound form. The
 * sheet's Done button runs TransferRequestAsync, closes the sheet, shows an activity indicator and
 * reloads the block. While the form is open, its view model and connector picker are kept in two
 * fields so that RefreshConnectorsForTransferAsync can refill the connector list whenever the
 * opportunity or campus changes. The connector lists come through GetConnectorsAsync, which caches
 * them per opportunity and campus behind a semaphore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;

using IconButton = IxroVo.Cms.IconButton;

namespace IxroVo.Blocks.Connection
{
    /// <summary>
    /// The Connection Request Detail block for the Mobile Shell.
    /// </summary>
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ViewModels.Connection.ConnectionRequestDetailViewModel>
    {
        #region Methods

        /// <summary>
        /// Shows the request transfer.
        /// </summary>
        private async Task ShowRequestTransferAsync()
        {
            // Asks the server for the transfer data of the current request, keyed by the request's
            // unique identifier; the returned bag supplies the opportunities, statuses and current
            // connector that the form offers.
            var actionResult = await InvokeBlockActionAsync<ConnectionRequestTransferBag>( "GetRequestTransferDetails", new Dictionary<string, object>
            {
                ["connectionRequestKey"] = _requestViewModel.ConnectionRequestGuid
            } );

            // A failed call and a successful call with no data are handled the same way: a short
            // toast is shown and no sheet opens.
            if ( !actionResult.IsSuccess || actionResult.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error trying to get the transfer details for the request.", ToastHelper.ToastDuration.Short );
                return;
            }

            // The form binds to this view model rather than to the bag, and the Done button later
            // hands the same instance to TransferRequestAsync.
            var viewModel = ConnectionRequestTransferViewModel.CopyFromBag( actionResult.Data );

            var transferView = GetConnectionTransferView( viewModel ).AddCssClass( "transfer-sheet p-16" );

            // The Done command receives viewModel as its CommandParameter, so the lambda acts on
            // the instance the user has been editing in the form.
            await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), transferView, new ShowCoverSheetParameters
            {
                SheetTitle = "Transfer",
                PrimaryActionButton = new Microsoft.Maui.Controls.Button
                {
                    Command = new AsyncCommand<ConnectionRequestTransferViewModel>( async ( vm ) =>
                    {
                        // The sheet is dismissed and the block reloaded after the transfer call
                        // returns, whether or not it succeeded; a failure shows only the toast
                        // raised inside TransferRequestAsync.
                        await TransferRequestAsync( vm );
                        await CoverSheetHelper.DismissClosestCoverSheetAsync( transferView );

                        // The detail content is replaced by an activity indicator while
                        // OnLoadAsync reloads, so the pre-transfer details are not left on screen.
                        Content = new IxroVo.Cms.ActivityIndicator();
                        await OnLoadAsync();
                    } ),
                    CommandParameter = viewModel,
                    Text = "Done"
                }
            } );
        }

        /// <summary>
        /// Gets the connection transfer view.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        private View GetConnectionTransferView( ConnectionRequestTransferViewModel viewModel )
        {
            var container = new FieldContainer
            {
                FieldLayout = IxroVo.UI.FieldLayout.Individual,
                BindingContext = viewModel
            };

            var requesterNameLiteral = new Literal
            {
                Label = "Requester"
            };
            // This binding names its source explicitly, so it works apart from the BindingContext
            // assigned to the fields at the end of the method.
            requesterNameLiteral.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( viewModel.RequesterName ), source: viewModel ) );

            container.Fields.Add( requesterNameLiteral );

            var opportunityPicker = new IxroVo.Cms.Picker
            {
                Label = "Opportunity"
            };

            // Each opportunity becomes an item whose value is its guid as a string, so
            // SelectedOpportunityValue has to hold the same string form for the picker to show a
            // match.
            foreach ( var opportunity in viewModel.AvailableOpportunities )
            {
                opportunityPicker.Items.Add( new PickerItem
                {
                    Text = opportunity.OpportunityName,
                    Value = opportunity.OpportunityGuid.ToString()
                } );
            }

            // The handler is attached after the binding; if it fires before _transferViewModel is
            // assigned further down, the refresh returns early because that field is still null or
            // belongs to an earlier sheet.
            opportunityPicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, new Binding( nameof( viewModel.SelectedOpportunityValue ), source: viewModel ) );
            opportunityPicker.PropertyChanged += async ( sender, args ) =>
            {
                // PropertyChanged fires for every property of the picker, so only changes to the
                // selected value trigger a refresh.
                if ( args.PropertyName == nameof( opportunityPicker.SelectedValue ) )
                {
                    await RefreshConnectorsForTransferAsync();
                }
            };

            container.Fields.Add( opportunityPicker );

            var connectorPickerOption = new RadioButtonList
            {
                Orientation = RadioButtonList.LayoutDirection.Vertical
            };

            // A blank current connector is shown as "No Connector"; for example, a null name gives
            // the option text "Current: No Connector".
            var curConnectionName = viewModel.CurrentConnectorFullName.IsNullOrWhiteSpace() ? "No Connector" : viewModel.CurrentConnectorFullName;
            connectorPickerOption.Options.Add( new Parameter
            {
                Name = $"Current: {curConnectionName}",
                Value = ConnectionRequestTransferConnectorOption.UseCurrentConnector
            } );

            // The default option's text is bound rather than fixed, so it follows the chosen
            // opportunity; for example, SelectedOpportunityName "Greeters" shows "Default for
            // Greeters".
            var defaultConnectorOptionParameter = new Parameter
            {
                Value = ConnectionRequestTransferConnectorOption.UseDefaultConnector
            };
            defaultConnectorOptionParameter.SetBinding( Parameter.NameProperty, new Binding( nameof( viewModel.SelectedOpportunityName ), stringFormat: "Default for {0}", source: viewModel ) );

            connectorPickerOption.Options.Add( defaultConnectorOptionParameter );

            connectorPickerOption.Options.Add( new Parameter
            {
                Name = "No Connector",
                Value = ConnectionRequestTransferConnectorOption.UseNoConnector
            } );

            connectorPickerOption.Options.Add( new Parameter
            {
                Name = "Select Connector",
                Value = ConnectionRequestTransferConnectorOption.UseSelectedConnector
            } );

            // The radio list starts on the current connector. The value is stored as the enum's
            // name string, which TransferRequestAsync parses back into the enum.
            viewModel.SelectedConnectorOptionValue = ConnectionRequestTransferConnectorOption.UseCurrentConnector.ToString();

            // Unlike the bindings above, this one has no explicit source and resolves against the
            // BindingContext set in the loop at the end of the method.
            connectorPickerOption.SetBinding( RadioButtonList.SelectedValueProperty, nameof( viewModel.SelectedConnectorOptionValue ) );

            container.Fields.Add( connectorPickerOption );

            var statusPicker = new IxroVo.Cms.Picker
            {
                Label = "Status"
            };

            foreach ( var status in viewModel.AvailableStatuses )
            {
                statusPicker.Items.Add( new PickerItem
                {
                    Text = status.Text,
                    Value = status.Value
                } );
            }

            container.Fields.Add( statusPicker );

            // The view model decides whether the status picker is shown, and the selected status
            // is bound back to SelectedStatusValue.
            statusPicker.SetBinding( VisualElement.IsVisibleProperty, nameof( viewModel.ShowStatusPicker ) );
            statusPicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, nameof( viewModel.SelectedStatusValue ) );

            var campusPicker = new IxroVo.Cms.CampusPicker
            {
                Label = "Campus"
            };

            container.Fields.Add( campusPicker );

            campusPicker.SetBinding( VisualElement.IsVisibleProperty, nameof( viewModel.ShowCampusPicker ) );
            campusPicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, nameof( viewModel.SelectedCampusValue ) );
            // The connector list depends on both opportunity and campus, so a campus change also
            // refills it.
            campusPicker.PropertyChanged += async ( sender, args ) =>
            {
                if ( args.PropertyName == nameof( campusPicker.SelectedValue ) )
                {
                    await RefreshConnectorsForTransferAsync();
                }
            };

            var connectorPicker = new IxroVo.Cms.Picker
            {
                Label = "Connector"
            };

            // The connector picker starts with no items; only RefreshConnectorsForTransferAsync
            // fills it, after the opportunity or campus selection changes.
            connectorPicker.SetBinding( VisualElement.IsVisibleProperty, nameof( viewModel.ShowConnectorPicker ) );
            connectorPicker.SetBinding( IxroVo.Cms.Picker.SelectedValueProperty, nameof( viewModel.NewConnectorValue ) );

            container.Fields.Add( connectorPicker );
            // Kept in fields so the picker handlers can reach the open form; each time a sheet is
            // built, these replace the references from the previous one.
            _transferViewModel = viewModel;
            _transferConnectorPicker = connectorPicker;

            var noteField = new IxroVo.Cms.TextEditor
            {
                Label = "Note",
                AutoSize = EditorAutoSizeOption.TextChanges,
                AutoSizeMinimumHeight = 150,
                AutoSizeMaximumHeight = 250
            };
            // The note editor grows with its text, between 150 and 250 units of height.
            noteField.SetBinding( Editor.TextProperty, nameof( viewModel.Note ) );

            container.Fields.Add( noteField );

            // The container lays its fields out as items that bind to themselves, so the fields'
            // bindings without a source get the view model here.
            foreach ( var field in container.Fields.Cast<View>() )
            {
                field.BindingContext = viewModel;
            }

            // The form is wrapped in a scroll view so it can scroll when it is taller than the
            // sheet.
            return new IxroVo.Cms.ScrollView
            {
                Content = container
            };
        }

        /// <summary>
        /// Transfers the request.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        private async Task TransferRequestAsync( ConnectionRequestTransferViewModel viewModel )
        {
            // A null view model ends the call without a server request or a toast.
            if ( viewModel == null )
            {
                return;
            }

            // Campus, note, opportunity and status are always sent; the connector choice is added
            // below as exactly one flag or a connector guid.
            var options = new IxroVo.Blocks.Connection.ConnectionRequestDetail.ConnectionRequestTransferOptions
            {
                CampusGuid = viewModel.SelectedCampusGuid,
                Note = viewModel.Note,
                OpportunityGuid = viewModel.SelectedOpportunity.OpportunityGuid,
                StatusGuid = viewModel.SelectedStatusGuid
            };

            var connectorValue = viewModel.SelectedConnectorOptionValue;

            // The radio value is parsed from its enum name; a value that doesn't parse gives null,
            // which matches none of the branches, so no connector choice is sent at all.
            var connectorOption = connectorValue.ConvertToEnumOrNull<ConnectionRequestTransferConnectorOption>();

            if ( connectorOption == ConnectionRequestTransferConnectorOption.UseDefaultConnector )
            {
                options.UseDefaultConnector = true;
            }
            else if ( connectorOption == ConnectionRequestTransferConnectorOption.UseNoConnector )
            {
                options.UseNoConnector = true;
            }
            else if ( connectorOption == ConnectionRequestTransferConnectorOption.UseSelectedConnector )
            {
                // For "Select Connector", the chosen connector's guid is sent instead of a flag.
                options.ConnectorGuid = viewModel.NewConnectorGuid;
            }
            else if ( connectorOption == ConnectionRequestTransferConnectorOption.UseCurrentConnector )
            {
                options.UseCurrentConnector = true;
            }

            // Only the success flag of this call is used; any data it returns is ignored.
            var actionResult = await InvokeBlockActionAsync( "TransferRequest", new Dictionary<string, object>
            {
                ["connectionRequestKey"] = _requestViewModel.ConnectionRequestGuid,
                ["options"] = options
            } );

            // A failure only shows a toast and does not throw, so the caller goes on to close the
            // sheet and reload.
            if ( !actionResult.IsSuccess )
            {
                await ToastHelper.ShowToastAsync( "There was an error trying to transfer the request.", ToastHelper.ToastDuration.Short );
            }
        }

        /// <summary>
        /// The transfer sheet that is open, whose connector picker follows its opportunity and campus.
        /// </summary>
        private ConnectionRequestTransferViewModel _transferViewModel;

        /// <summary>
        /// The connector picker of the open transfer sheet, cleared and refilled by
        /// RefreshConnectorsForTransferAsync.
        /// </summary>
        private IxroVo.Cms.Picker _transferConnectorPicker;

        /// <summary>
        /// Fills the transfer sheet's connector picker with the connectors of the selected
        /// opportunity and campus.
        /// </summary>
        private async Task RefreshConnectorsForTransferAsync()
        {
            // The null-conditional covers both cases: no sheet has been built yet, or no
            // opportunity is selected. Either way the picker is left untouched.
            var opportunity = _transferViewModel?.SelectedOpportunity;

            if ( opportunity == null )
            {
                return;
            }

            // A null campus is passed through; GetConnectorsAsync folds it into its cache key.
            var connectors = await GetConnectorsAsync( opportunity.OpportunityGuid, _transferViewModel.SelectedCampusGuid );

            // The picker is cleared before the refill, so a failed lookup leaves it empty rather
            // than showing the previous opportunity's connectors.
            _transferConnectorPicker.Items.Clear();

            // GetConnectorsAsync returns null on failure, and that is treated here as an empty
            // list.
            foreach ( var connector in connectors ?? new List<ListItemViewModel>() )
            {
                _transferConnectorPicker.Items.Add( new PickerItem
                {
                    Text = connector.Text,
                    Value = connector.Value
                } );
            }
        }

        /// <summary>
        /// Gets the connectors available for the opportunity and campus, caching
        /// the results for later requests.
        /// </summary>
        /// <param name="opportunityGuid">The opportunity unique identifier.</param>
        /// <param name="campusGuid">The campus unique identifier.</param>
        private async Task<List<ListItemViewModel>> GetConnectorsAsync( Guid opportunityGuid, Guid? campusGuid )
        {
            // The cache check, the server call and the cache insert all run while the semaphore is
            // held. Callers queued behind a first call for the same pair therefore find the list
            // it cached instead of fetching again.
            await _connectorSemaphore.WaitAsync();

            try
            {
                // The key combines opportunity and campus, so one opportunity at two campuses
                // caches two lists; a null campus is written into the key as Guid.Empty.
                var cacheKey = $"{opportunityGuid}_{campusGuid ?? Guid.Empty}";

                if ( _cachedConnectors.TryGetValue( cacheKey, out var connectors ) )
                {
                    return connectors;
                }

                var actionResult = await InvokeBlockActionAsync<List<ListItemViewModel>>( "GetConnectorsForTransferOption", new Dictionary<string, object>
                {
                    ["opportunityGuid"] = opportunityGuid,
                    ["campusGuid"] = campusGuid
                } );

                // Failures are not cached, so the next selection change retries the server call;
                // the null return tells RefreshConnectorsForTransferAsync to show no connectors.
                if ( !actionResult.IsSuccess || actionResult.Data == null )
                {
                    return null;
                }

                // Once added, an entry is not refreshed by this method, and later requests for the
                // same pair get the same list instance without a server call.
                _cachedConnectors.Add( cacheKey, actionResult.Data );

                return actionResult.Data;
            }
            finally
            {
                // Releasing in finally also covers the early returns and any exception from the
                // server call, so later callers are not left waiting.
                _connectorSemaphore.Release();
            }
        }

        /// <summary>
        /// Contact buttons view for the person contact.
        /// </summary>
        /// <param name="enablePhoneButtons">if set to <c>true</c> [enable phone buttons].</param>
        /// <param name="enableEmail">if set to <c>true</c> [enable email].</param>
        /// <param name="enableProfile">if set to <c>true</c> [enable profile].</param>
        /// <param name="enableReminders">if set to <c>true</c> [enable reminders].</param>
        /// <param name="personGuid">The person unique identifier.</param>
        /// <returns></returns>
        private View GetContactButtonLayout( bool enablePhoneButtons, bool enableEmail, bool enableProfile, bool enableReminders, Guid personGuid )
        {
            // A single auto-height row; GetContactButtonLayout adds one column per button below.
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            }.AddCssClass( "person-contact-buttons gap-column-8" );

            // In legacy style mode a fixed column spacing of 4 is set in addition to the gap
            // class.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                grid.ColumnSpacing = 4;
            }

            // Prepare all the items we will be displaying in the grid first.
            var itemsToAdd = GetContactButtons( enablePhoneButtons, enableEmail, enableProfile, enableReminders, personGuid );

            // Each button gets its own column, and a new ColumnDefinition defaults to a star
            // width, so the buttons share the width equally; with profile and reminders both
            // enabled, five buttons fill five equal columns.
            for ( int i = 0; i < itemsToAdd.Count; i++ )
            {
                grid.ColumnDefinitions.Add( new ColumnDefinition() );
                grid.Add( itemsToAdd[i], column: i, row: 0 );
            }

            return grid;
        }

        /// <summary>
        /// Get the contact buttons for the person contact.
        /// </summary>
        /// <param name="enablePhoneButtons">if set to <c>true</c> [enable phone buttons].</param>
        /// <param name="enableEmail">if set to <c>true</c> [enable email].</param>
        /// <param name="enableProfile">if set to <c>true</c> [enable profile].</param>
        /// <param name="enableReminders">if set to <c>true</c> [enable reminders].</param>
        /// <param name="personGuid">The person unique identifier.</param>
        private List<VerticalIconButton> GetContactButtons( bool enablePhoneButtons, bool enableEmail, bool enableProfile, bool enableReminders, Guid personGuid )
        {
            // Mobile, Message and Mail are always added, disabled when their flag is false.
            // Profile and Reminder are appended only when enabled, so the list holds three to five
            // buttons in a fixed order.
            var itemsToAdd = new List<VerticalIconButton>();
            // Mobile and Message are both enabled by enablePhoneButtons; Mail depends on
            // enableEmail.
            var mobileButton = new VerticalIconButton
            {
                Text = "Mobile",
                IconClass = "phone",
                Command = new AsyncCommand( CallPersonAsync ),
                IsEnabled = enablePhoneButtons,
                TextClass = "text-info-strong"
            }.AddCssClass( "contact-button-mobile" );

            itemsToAdd.Add( mobileButton );

            var messageButton = new VerticalIconButton
            {
                Text = "Message",
                IconClass = "comment",
                Command = new AsyncCommand( MessagePersonAsync ),
                IsEnabled = enablePhoneButtons,
                TextClass = "text-info-strong"
            }.AddCssClass( "contact-button-message" );

            itemsToAdd.Add( messageButton );

            var mailButton = new VerticalIconButton
            {
                Text = "Mail",
                IconClass = "envelope",
                Command = new AsyncCommand( EmailPersonAsync ),
                TextClass = "text-info-strong",
                IsEnabled = enableEmail
            };

            itemsToAdd.Add( mailButton );

            if ( enableProfile )
            {
                // The person's guid travels as the command parameter to ViewPersonAsync.
                var profileButton = new VerticalIconButton
                {
                    Text = "Profile",
                    IconClass = "user",
                    Command = new AsyncCommand<Guid>( ViewPersonAsync ),
                    CommandParameter = personGuid,
                    TextClass = "text-info-strong"
                };

                itemsToAdd.Add( profileButton );
            }

            if ( enableReminders )
            {
                // The reminder command takes no parameter, because AddReminderAsync attaches the
                // reminder to the current request itself.
                var reminderButton = new VerticalIconButton
                {
                    Text = "Reminder",
                    IconClass = "bell",
                    Command = new AsyncCommand( AddReminderAsync ),
                    TextClass = "text-info-strong"
                };

                itemsToAdd.Add( reminderButton );
            }

            return itemsToAdd;
        }

        /// <summary>
        /// Adds the reminder async.
        /// </summary>
        private async Task AddReminderAsync()
        {
            // When no reminder page is configured, tapping Reminder does nothing.
            var pageGuid = ViewModel.ConfigurationValues.ReminderPageGuid;

            if ( pageGuid.HasValue )
            {
                // The reminder page receives the request's guid and the connection request entity
                // type guid, so the new reminder is tied to this request.
                await CoverSheetHelper.ShowCoverSheetAsync( this.GetXamPage(), pageGuid.Value, new ShowCoverSheetParameters
                {
                    SheetTitle = "Add Reminder",
                    Parameters =
                    {
                        new Parameter { Name = "EntityGuid", Value = _requestViewModel.ConnectionRequestGuid },
                        new Parameter { Name = "EntityTypeGuid", Value = ConnectionRequestEntityTypeGuid }
                    }
                } );
            }
        }

        /// <summary>
        /// Gets the request details view.
        /// </summary>
        private View GetRequestDetailsView( Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.RequestViewModel requestViewModel )
        {
            // The grid has two equal columns and three auto rows. Status and request date fill row
            // 0, connector and placement group fill row 1, and the optional comments span both
            // columns of row 2.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            }.AddCssClass( "request-details gap-row-8" );

            // Grid.Add takes the column before the row, so (0, 0) is the top-left cell and (1, 0)
            // the cell to its right.
            grid.Add( new FieldContainer
            {
                Fields = { new Literal { Label = "Status", Text = requestViewModel.StatusName } }
            }.AddCssClass( "request-status" ), 0, 0 );

            string requestDateText = string.Empty;

            if ( requestViewModel.RequestDate.HasValue )
            {
                // The "d" format gives the short date pattern of the current culture; without a
                // request date the field shows empty text.
                requestDateText = requestViewModel.RequestDate.Value.ToString( "d" );
            }

            grid.Add( new FieldContainer
            {
                Fields = { new Literal { Label = "Request Date", Text = requestDateText } }
            }.AddCssClass( "request-date" ), 1, 0 );

            // A blank connector name is shown as "Unassigned".
            var connectorNameLiteral = new Literal
            {
                Label = "Connector",
                Text = requestViewModel.ConnectorFullName.IsNotNullOrWhiteSpace() ? requestViewModel.ConnectorFullName : "Unassigned"
            };

            // The name becomes a tappable link only when the connector has a guid and a person
            // profile page is configured.
            if ( requestViewModel.ConnectorGuid.HasValue )
            {
                if ( ViewModel.ConfigurationValues.PersonProfilePageGuid.HasValue )
                {
                    // The tap goes through the shared _commonCommand; the real command and its
                    // argument are carried in an InnerCommand, the same pattern used for the
                    // placement group and the workflow buttons.
                    connectorNameLiteral.GestureRecognizers.Add( new TapGestureRecognizer
                    {
                        Command = _commonCommand,
                        CommandParameter = new InnerCommand
                        {
                            Command = new AsyncCommand<Guid>( ViewPersonAsync ),
                            CommandParameter = requestViewModel.ConnectorGuid.Value
                        }
                    } );

                    connectorNameLiteral.AddCssClass( "link" );
                }
            }

            grid.Add( new FieldContainer
            {
                Fields = { connectorNameLiteral }
            }.AddCssClass( "request-connector" ), 0, 1 );

            // A blank placement group name is shown as "Not Assigned".
            var placementGroupLiteral = new Literal
            {
                Label = "Placement Group",
                Text = requestViewModel.PlacementGroupName.IsNotNullOrWhiteSpace() ? requestViewModel.PlacementGroupName : "Not Assigned"
            };

            // As with the connector, the link needs both a group guid and a configured group
            // detail page.
            if ( requestViewModel.PlacementGroupGuid.HasValue )
            {
                if ( ViewModel.ConfigurationValues.GroupDetailPageGuid.HasValue )
                {
                    placementGroupLiteral.GestureRecognizers.Add( new TapGestureRecognizer
                    {
                        Command = _commonCommand,
                        CommandParameter = new InnerCommand
                        {
                            Command = new AsyncCommand<Guid>( ViewGroupAsync ),
                            CommandParameter = requestViewModel.PlacementGroupGuid.Value
                        }
                    } );

                    placementGroupLiteral.AddCssClass( "link" );
                }
            }

            grid.Add( new FieldContainer
            {
                Fields = { placementGroupLiteral }
            }.AddCssClass( "request-placement-group" ), 1, 1 );

            var comments = requestViewModel.Comments;

            // Comments get a row only when they are not blank; otherwise the third auto row has no
            // content.
            if ( comments.IsNotNullOrWhiteSpace() )
            {
                grid.Children.Add( new FieldContainer
                {
                    Fields = { new Literal { Label = "Comments", Text = comments } }
                }.ColumnSpan( 2 ).Row( 2 ).AddCssClass( "request-comments" ) );
            }

            return grid;
        }

        /// <summary>
        /// Gets the request detail attributes view.
        /// </summary>
        private View GetRequestDetailAttributesView( Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.RequestViewModel requestViewModel )
        {
            // With no attributes, the method returns null rather than an empty container, so
            // callers must handle null.
            if ( requestViewModel.Attributes == null || !requestViewModel.Attributes.Any() )
            {
                return null;
            }

            var container = new FieldContainer().AddCssClass( "request-attributes" );

            foreach ( var attribute in requestViewModel.Attributes )
            {
                // Attributes whose text value and raw value are both blank are skipped. The
                // formatted text is preferred, so a blank TextValue with Value "42" shows "42". If
                // every attribute is blank, an empty container is returned, not null.
                if ( attribute.TextValue.IsNotNullOrWhiteSpace() || attribute.Value.IsNotNullOrWhiteSpace() )
                {
                    container.Fields.Add( new Literal
                    {
                        Label = attribute.Name,
                        Text = attribute.TextValue.IsNotNullOrWhiteSpace() ? attribute.TextValue : attribute.Value
                    } );
                }
            }

            return container;
        }

        /// <summary>
        /// Gets the request detail workflows view.
        /// </summary>
        private View GetRequestWorkflowsView( Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.RequestViewModel requestViewModel )
        {
            // As with attributes, no workflow types gives null instead of an empty layout.
            if ( requestViewModel.WorkflowTypes == null || !requestViewModel.WorkflowTypes.Any() )
            {
                return null;
            }

            var layout = new FlexLayout
            {
                Wrap = FlexWrap.Wrap
            }.AddCssClass( "workflow-actions" );

            // One launch command is shared by all buttons; each button tells them apart by passing
            // its workflow type guid through the InnerCommand.
            var launchWorkflowCommand = new AsyncCommand( LaunchWorkflowAsync );

            foreach ( var workflowType in requestViewModel.WorkflowTypes )
            {
                var button = new IconButton
                {
                    Text = workflowType.Name,
                    Command = _commonCommand,
                    CommandParameter = new InnerCommand
                    {
                        Command = launchWorkflowCommand,
                        CommandParameter = workflowType.Guid
                    }
                }.AddCssClass( "btnx btnx-default workflow-action-button" );

                if ( workflowType.IconClass.IsNotNullOrWhiteSpace() )
                {
                    // The "fa fa-" prefix is removed, so "fa fa-bolt" becomes "bolt", matching the
                    // bare icon names such as "phone" used for the contact buttons.
                    button.IconClass = workflowType.IconClass.Replace( "fa fa-", string.Empty );
                }

                // The flex layout wraps, so buttons that don't fit on one line flow onto the next.
                layout.Children.Add( button );
            }

            return layout;
        }

        #endregion
    }
}
