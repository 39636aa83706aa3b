/*
 * Loads one connection request from the server and builds its detail screen from the returned view
 * model. OnLoadAsync calls the GetRequestDetails block action with the request key that
 * GetDefaultParameters reads from the query string. On failure it shows a warning box; on success
 * it hands the data to ConfigureViewContent. ConfigureViewContent stacks a header (optional custom
 * XAML, status pills, person details and contact buttons), the content sections, action buttons
 * and an optional activity view. It wraps them in a scrolling full-screen layout unless a
 * ScrollView already surrounds the block, and keeps the model in _requestViewModel. The activity
 * commands built in the constructor share one pattern: they turn their parameter into a nullable
 * Guid before handing it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;

using RestSharp;

using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI.Views;
using IxroVo.ViewModels.Connection;
using static Microsoft.Maui.Controls.StackLayout;

using ContentView = Microsoft.Maui.Controls.ContentView;
using Entry = Microsoft.Maui.Controls.Entry;
using Grid = Microsoft.Maui.Controls.Grid;
using IconButton = IxroVo.Cms.IconButton;
using Label = Microsoft.Maui.Controls.Label;
using Menu = IxroVo.Cms.Menu;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using StackLayout = Microsoft.Maui.Controls.StackLayout;

namespace IxroVo.Blocks.Connection
{
    [BlockTypeGuid( "EF537CC9-5E53-4832-A473-0D5EA439C296" )]
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ConnectionRequestDetailViewModel>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the default profile image URL.
        /// </summary>
        /// <value>
        /// The default profile image URL.
        /// </value>
        public string DefaultProfileImageUrl { get; private set; }

        /// <summary>
        /// A list of open SwipeViews. This keeps track of any that are opened so we can gracefully
        /// close them.
        /// </summary>
        private readonly List<Microsoft.Maui.Controls.SwipeView> _openSwipeViews = new List<Microsoft.Maui.Controls.SwipeView>();

        /// <summary>
        /// The connection request entity type unique identifier
        /// </summary>
        protected Guid ConnectionRequestEntityTypeGuid = "36B0D0C7-8125-48FA-9DA2-729AAA65F718".AsGuid();

        /// <summary>
        /// Assigned only as the last step of ConfigureViewContent, so it stays null until a load
        /// succeeds and keeps the earlier model if a later load fails.
        /// </summary>
        private Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.RequestViewModel _requestViewModel;

        private EditRequestView _editRequestView;

        private Validator _editRequestValidator;

        /// <summary>
        /// A list of connectors cached by the query type and parent (i.e., "Requestor" for Person type queries and the campus or opportunity ID for Children or Volunteer type queries).
        /// The key should be formatted as {type}_{parentId} (e.g. "Person_Requestor", "Volunteer_123", "Children_456") for Volunteer and Children types. This will prevent
        /// unnecessary queries for connectors that we already have.
        /// </summary>
        private Dictionary<string, List<ListItemViewModel>> _cachedConnectors = new Dictionary<string, List<ListItemViewModel>>();

        /// <summary>
        /// The semaphore to use for controlling concurrent calls to the connector API, so that we can get a cached version of our response if
        /// there are overlapping requests trying to fill the connector dropdown.
        /// </summary>
        private SemaphoreSlim _connectorSemaphore = new SemaphoreSlim( 1 );

        private Dictionary<Guid, CheckBoxWithTitle> _manualRequirements;

        /// <summary>
        /// Wraps ProcessInnerCommandAsync as an AsyncCommand typed on InnerCommand, so the command
        /// parameter must be an InnerCommand.
        /// </summary>
        private readonly ICommand _commonCommand;

        private readonly ICommand _editActivityCommand;

        private readonly ICommand _deleteActivityCommand;

        private readonly ICommand _viewActivityCommand;

        #endregion

        #region Constructors

        public ConnectionRequestDetail()
        {
            // Each activity command converts its parameter to a string and then to a nullable
            // Guid, so a missing or non-GUID parameter reaches the handler as null. The edit and
            // view commands differ only in the boolean passed to ShowActivityDetailAsync: false
            // for edit and true for view.
            _editActivityCommand = new AsyncCommand( async param =>
            {
                await ShowActivityDetailAsync( param.ToStringSafe().AsGuidOrNull(), false, "" );
            } );

            _viewActivityCommand = new AsyncCommand( async param =>
            {
                await ShowActivityDetailAsync( param.ToStringSafe().AsGuidOrNull(), true, "" );
            } );

            _deleteActivityCommand = new AsyncCommand( async param =>
            {
                await ShowActivityDeleteActionPanelAsync( param.ToStringSafe().AsGuidOrNull() );
            } );

            _commonCommand = new AsyncCommand<InnerCommand>( ProcessInnerCommandAsync );

            // Built once at construction from the current base URL, so a later change to
            // AppState.Current.BaseUrl is not reflected in this property.
            DefaultProfileImageUrl = AppState.Current.BaseUrl + "/GetAvatar.ashx?w=64&text=S&BackgroundColor=f5f5f5";
            Expands = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fetches the request with the default parameters. The view is built only when the call
        /// succeeds and returns data; otherwise the block's content is replaced by a warning and
        /// nothing else happens.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            var parameters = GetDefaultParameters();
            var response = await InvokeBlockActionAsync<RequestViewModel>( "GetRequestDetails", parameters );

            if ( !response.IsSuccess || response.Data == null )
            {
                string notification;

                // A 404 and a 401 each get a fixed message. Any other failure uses the server's
                // error message, falling back to a generic text when that message is null. A
                // successful call with null data also lands here and takes the generic or
                // error-message path.
                if ( response.StatusCode == HttpStatusCode.NotFound )
                {
                    notification = "The connection request was not found.";
                }
                else if ( response.StatusCode == HttpStatusCode.Unauthorized )
                {
                    notification = "You are not authorized to view this connection request.";
                }
                else
                {
                    notification = response.ErrorMessage ?? "Could not display this connection request.";
                }

                Content = new IxroVo.Cms.NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = notification
                };

                return;
            }

            ConfigureViewContent( response.Data );
        }

        /// <summary>
        /// Get the status tag type given the Request View Model
        /// </summary>
        /// <param name="requestViewModel"></param>
        private string GetStateTagType( RequestViewModel requestViewModel )
        {
            // A state not matched below, or any future enum value, returns the empty string. For
            // example, FutureFollowUp with IsCritical true gives "danger", and with IsCritical
            // false gives "info".
            var tagType = string.Empty;
            switch ( requestViewModel.State )
            {
                case ConnectionState.Active:
                    tagType = "success";
                    break;
                case ConnectionState.Inactive:
                    tagType = "danger";
                    break;
                case ConnectionState.FutureFollowUp:
                    tagType = requestViewModel.IsCritical ? "danger" : "info";
                    break;
                case ConnectionState.Connected:
                    tagType = "success";
                    break;
            }
            return tagType;
        }

        private View GetFullScreenLayoutView( View contentView, View actionButtonsView )
        {
            // The star row takes all the space left over and holds the scrolling content. The auto
            // row sizes to the action buttons, so they stay below the scroll area rather than
            // scrolling away with it.
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition() { Height = GridLength.Star },
                    new RowDefinition() { Height = GridLength.Auto }
                }
            }.AddCssClass( "gap-row-8" );

            // Added without a row index, so it lands in row 0; the buttons are placed explicitly
            // in row 1.
            grid.Add( new ScrollView() { Content = contentView } );
            grid.Add( actionButtonsView, 0, 1 );

            return grid;
        }

        /// <summary>
        /// Returns attribute and value pairs for the placement group and role. On a server at
        /// version 1.13.3 or later, one call returns an attributes dictionary and a separate values
        /// dictionary, and they are joined by key. For example, attribute key "Shirt" with no entry
        /// in values pairs with "". On older servers each attribute carries its own Value, which is
        /// used directly.
        /// </summary>
        private async Task<List<KeyValuePair<ClientEditableAttributeValueViewModel, string>>> GetMemberAttributesAsync( Guid groupGuid, Guid groupMemberRoleGuid )
        {
            var parameters = GetDefaultParameters();
            parameters.Add( "groupGuid", groupGuid );
            parameters.Add( "groupMemberRoleGuid", groupMemberRoleGuid );

            if ( AppState.Current.RockServerVersion >= new System.Version( "1.13.3" ) )
            {
                var apiResponse = await InvokeBlockActionAsync<AttributesAndValuesViewModel>( "GetPlacementGroupMemberAttributesAndValues", parameters );
                Dictionary<string, ClientEditableAttributeValueViewModel> attributes = apiResponse.Data.Attributes;
                var values = apiResponse.Data.Values;

                // The pairs follow the attributes dictionary's order. Values whose key has no
                // attribute are dropped.
                return attributes.Select( a =>
                    new KeyValuePair<ClientEditableAttributeValueViewModel, string>( a.Value, values.GetValueOrDefault( a.Key, string.Empty ) )
                ).ToList();
            }
            else
            {
                var response = await InvokeBlockActionAsync<List<ClientEditableAttributeValueViewModel>>( "GetPlacementGroupMemberAttributes", parameters );

                return response.Data.Select( a =>
                    new KeyValuePair<ClientEditableAttributeValueViewModel, string>( a, a.Value )
                ).ToList();
            }
        }

        /// <summary>
        /// Every path adds exactly one entry, under the key "connectionRequestGuid". Whatever
        /// identifier was found is sent under that same key.
        /// </summary>
        private Dictionary<string, object> GetDefaultParameters()
        {
            var parameters = new Dictionary<string, object>();

            // NOTE: SignalR and GUID-based content channels were implemented at the same time; however, the "ConnectionRequestId"
            // did not make it into the request for GUID-based content channel implementation. As a result the "ContentId" for
            // the request channel is the GUID, not the row ID. So we need to first check if the server is new enough to fetch the
            // value from "ConnectionRequestId". If not, fallback to "ConnectionRequestGuid".
            if ( AppState.Current.RockServerVersion > new System.Version( "1.16.1" ) )
            {
                // Prefers ConnectionRequestId and falls back to ConnectionRequestGuid only when
                // the first is missing or whitespace. For example, ConnectionRequestId=42 sends
                // "42". If neither parameter is present, the empty string is sent.
                var requestKey = RockPageView.QueryStringParams.GetValueOrDefault( "ConnectionRequestId", "" );

                if ( requestKey.IsNullOrWhiteSpace() )
                {
                    requestKey = RockPageView.QueryStringParams.GetValueOrDefault( "ConnectionRequestGuid", "" );
                }

                parameters.Add( "connectionRequestGuid", requestKey );
            }
            else
            {
                // The comparison above is strictly greater, so a server reporting exactly 1.16.1
                // also takes this branch and reads only ConnectionRequestGuid.
                parameters.Add( "connectionRequestGuid", RockPageView.QueryStringParams.GetValueOrDefault( "ConnectionRequestGuid", "" ) );
            }

            return parameters;
        }

        private void ConfigureViewContent( RequestViewModel requestViewModel )
        {
            // True when the block sits inside a ScrollView. Then the action buttons go inside the
            // card, and the content is not wrapped in a second scroll view.
            bool isStandalonePage = this.ClosestAncestor<Microsoft.Maui.Controls.ScrollView>() != null;

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition() { Height = GridLength.Auto },
                    new RowDefinition() { Height = GridLength.Auto }
                }
            }.AddCssClass( "connection-request-detail-content connection-request-detail-view-content gap-row-16" );

            grid.Add( GetHeaderView( requestViewModel ).Row( 0 ) );

            grid.Add( GetViewContent( requestViewModel ).Row( 1 ) );

            if ( isStandalonePage )
            {
                // The third row exists only in the standalone case, so the buttons have a row 2 to
                // occupy. Otherwise the card keeps just the header and the content rows.
                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                grid.Add( GetRequestActionButtonsView( requestViewModel ).Row( 2 ) );
            }

            var gridWrapper = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Auto ),
                    new RowDefinition( GridLength.Auto )
                }
            }.AddCssClass( "gap-row-16" );

            var border = new StyledBorderView
            {
                Content = grid
            }.AddCssClass( "connection-request-detail-frame" )
            .Row( 0 );

            // The activity view is optional. When present it goes in row 1, below the card that is
            // fixed to row 0. The explicit Row values, not the order of Add calls, decide
            // placement.
            var activityView = GetRequestActivityView( requestViewModel );

            if ( activityView != null )
            {
                activityView.Row( 1 );

                gridWrapper.Add( activityView );
            }

            gridWrapper.Add( border );

            // GetRequestActionButtonsView is called in only one of the two branches. The buttons
            // are placed either inside the card or pinned under the scroll area, never both.
            if ( !isStandalonePage )
            {
                View content = GetFullScreenLayoutView( gridWrapper, GetRequestActionButtonsView( requestViewModel ) ).AddCssClass( "connection-request-detail-view-layout" );
                Content = content;
            }
            else
            {
                Content = gridWrapper;
            }

            // Stored after Content is replaced, so the field and the visible screen describe the
            // same request.
            _requestViewModel = requestViewModel;
        }

        /// <summary>
        /// Rows are created on demand. Each section that is present takes the next index, which
        /// equals the current row count, so absent sections leave no empty rows. For example, with
        /// no custom header the pill bar takes row 0 and the person details take row 1. The edit
        /// flag is passed only to the person details.
        /// </summary>
        private View GetHeaderView( RequestViewModel requestViewModel, bool edit = false )
        {
            var grid = new Grid() { RowDefinitions = new RowDefinitionCollection() }.AddCssClass( "gap-row-8" );

            View view = GetCustomHeaderView( requestViewModel );

            if ( view != null )
            {
                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                view.Row( 0 );
                grid.Add( view );
            }

            view = GetStatusPillBarView( requestViewModel );

            if ( view != null )
            {
                int rowIndex = grid.RowDefinitions.Count;

                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                view.Row( rowIndex );
                grid.Add( view );
            }

            view = GetPersonDetailsView( requestViewModel, edit );

            if ( view != null )
            {
                int rowIndex = grid.RowDefinitions.Count;

                grid.RowDefinitions.Add( new RowDefinition( GridLength.Auto ) );
                view.Row( rowIndex );
                grid.Add( view );
            }

            return grid;
        }

        /// <summary>
        /// Sections are appended in a fixed order: details, attributes, workflows, placement group
        /// requirements. A section whose builder returns null is skipped.
        /// </summary>
        private View GetViewContent( RequestViewModel requestViewModel )
        {
            var stackLayout = new StackLayout().AddCssClass( "spacing-8" );

            View view = GetRequestDetailsView( requestViewModel );

            if ( view != null )
            {
                stackLayout.Add( view );
            }

            view = GetRequestDetailAttributesView( requestViewModel );

            if ( view != null )
            {
                stackLayout.Add( view );
            }

            view = GetRequestWorkflowsView( requestViewModel );

            if ( view != null )
            {
                stackLayout.Add( view );
            }

            view = GetPlacementGroupRequirementsView( requestViewModel );

            if ( view != null )
            {
                stackLayout.Add( view );
            }

            return stackLayout;
        }

        /// <summary>
        /// Returns null for empty or whitespace header content, so GetHeaderView adds no row for
        /// it.
        /// </summary>
        private View GetCustomHeaderView( RequestViewModel requestViewModel )
        {
            if ( requestViewModel.HeaderContent.IsNullOrWhiteSpace() )
            {
                return null;
            }

            try
            {
                // The server text is wrapped in a ContentView root before parsing, so it can hold
                // bare child XAML.
                var xaml = requestViewModel.HeaderContent.WrapOuterXamlContent( "ContentView" );

                return new ContentView().LoadFromXaml( xaml );
            }
            catch ( Exception ex )
            {
                // A parse or load failure is shown in place of the header as a notification box,
                // so the rest of the page still renders.
                return ex.GetNotificationBox( "An error occurred trying to display this content." );
            }
        }

        /// <summary>
        /// The star column holds a wrapping row of pills, and the auto column holds the campus pill
        /// aligned right. When no campus is set, the auto column has nothing in it and takes no
        /// width.
        /// </summary>
        private View GetStatusPillBarView( RequestViewModel requestViewModel )
        {
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                }
            }.AddCssClass( "pill-bar gap-column-8" );

            // Wrapping lets pills flow onto extra lines instead of being clipped when several
            // appear.
            FlexLayout flex = new FlexLayout
            {
                Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap
            }.AddCssClass( "status-pill-layout" );

            // The pill order is opportunity, then Critical and Idle when flagged, then state, so
            // the state pill is always last.
            flex.Add( new Tag
            {
                Type = "Info",
                Size = "Small",
                Text = requestViewModel.OpportunityName
            }.AddCssClass( "mr-4 mb-4" ) );

            if ( requestViewModel.IsCritical )
            {
                flex.Add( new Tag
                {
                    Type = "Danger",
                    Size = "Small",
                    Text = "Critical"
                }.AddCssClass( "mr-4 mb-4" ) );
            }

            if ( requestViewModel.IsIdle )
            {
                flex.Add( new Tag
                {
                    Type = "Warning",
                    Size = "Small",
                    Text = "Idle"
                }.AddCssClass( "pill-idle mr-4 mb-4" ) );
            }

            // The CSS class is derived from the state text with spaces turned into hyphens. For
            // example, a text "A B" yields the class "pill-state-A-B", which styles can target.
            flex.Add( new Tag
            {
                Type = GetStateTagType( requestViewModel ),
                Size = "Small",
                Text = requestViewModel.State.ConvertToString( true )
            }.AddCssClass( $"pill-state pill-state-{requestViewModel.State.ConvertToString( true ).Replace( ' ', '-' )}" ) );

            grid.Add( flex, 0, 0 );

            if ( requestViewModel.CampusName.IsNotNullOrWhiteSpace() )
            {
                grid.Add( new Tag
                {
                    Type = "Info",
                    Size = "Small",
                    Text = requestViewModel.CampusName,
                    HorizontalOptions = LayoutOptions.End
                }.AddCssClass( "pill-campus" ), 1, 0 );
            }

            return grid;
        }

        /// <summary>
        /// Row 0 holds photo, name and status, and an optional menu button in three columns. Row 1
        /// holds the contact buttons spread across all three columns.
        /// </summary>
        private View GetPersonDetailsView( RequestViewModel requestViewModel, bool edit = false )
        {
            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition( GridLength.Star ),
                    new RowDefinition( GridLength.Auto )
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition( GridLength.Auto ),
                    new ColumnDefinition( GridLength.Star ),
                    new ColumnDefinition( GridLength.Auto )
                }
            }.AddCssClass( "person-detail gap-column-8 gap-row-8" );

            var photo = new Avatar
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                ShowStroke = false
            }.AddCssClass( "person-photo h-64 w-64" );

            // Without a photo URL the avatar falls back to an embedded placeholder SVG.
            if ( requestViewModel.PersonProfilePhotoUrl.IsNotNullOrWhiteSpace() )
            {
                photo.Source = requestViewModel.PersonProfilePhotoUrl;
            }
            else
            {
                photo.Source = "resource://IxroVo.Resources.person-no-photo-unknown.svg";
            }

            grid.Add( photo, 0, 0 );

            var personFullNameLabel = new Label
            {
                Text = requestViewModel.PersonFullName
            }.AddCssClass( "person-name title1 bold text-interface-strongest" );

            var personStatusLabel = new Label
            {
                Text = requestViewModel.PersonConnectionStatusName
            }.AddCssClass( "person-connection-status body text-interface-strong" );

            var personNameStatusStackLayout = new StackLayout
            {
                Children =
                {
                    personFullNameLabel,
                    personStatusLabel
                },
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            }.AddCssClass( "person-name-and-status" );

            grid.Add( personNameStatusStackLayout, 1, 0 );

            // In edit mode neither the context menu button nor the contact buttons are added, so
            // row 1 stays empty.
            if ( !edit )
            {
                // Shows the context menu when clicked, instead of long press
                if ( requestViewModel.IsEditable && ViewModel.ConfigurationValues.ShowTransferOption )
                {
                    // The menu opens on tap through SetShowMenuOnClick, and is built from
                    // GetContextMenu through a DataTemplate.
                    var button = IconButton.GetDefaultContextMenuButton();
                    button.VerticalOptions = LayoutOptions.Center;

                    IxroVo.Cms.ContextMenu.SetShowMenuOnClick( button, true );
                    IxroVo.Cms.ContextMenu.SetMenu( button, new DataTemplate( GetContextMenu ) );

                    grid.Add( button, 2, 0 );
                }

                // Each button flag needs its data to be present. Profile also needs a non-empty
                // PersonGuid and a configured profile page. Reminder needs PersonGuid, reminders
                // turned on, and a reminder page.
                bool showCall = requestViewModel.PersonMobileNumber.IsNotNullOrWhiteSpace();
                bool showText = requestViewModel.PersonEmail.IsNotNullOrWhiteSpace();
                bool showProfile = requestViewModel.PersonGuid != Guid.Empty && ViewModel.ConfigurationValues.PersonProfilePageGuid.HasValue;
                bool showReminder = requestViewModel.PersonGuid != Guid.Empty && ViewModel.ConfigurationValues.AreRemindersConfigured && ViewModel.ConfigurationValues.ReminderPageGuid.HasValue;

                View personDetailButtonLayout = GetContactButtonLayout( showCall, showText, showProfile, showReminder, requestViewModel.PersonGuid );

                grid.Add( personDetailButtonLayout, 0, 1 );
                // The span makes the button row run under the photo, the name and the menu column
                // together.
                Grid.SetColumnSpan( personDetailButtonLayout, 3 );
            }

            return grid;
        }

        /// <summary>
        /// Used as a DataTemplate factory, so each time the template is created this builds a new
        /// Menu with its single Transfer action.
        /// </summary>
        private Menu GetContextMenu()
        {
            var isIos = DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS;

            return new Menu()
            {
                Children = {
                    new MenuAction
                    {
                        // The system icon name is set only on iOS. Other platforms get null, so
                        // the action shows with no system icon.
                        Title = "Transfer",
                        SystemIcon = isIos ? "arrow.left.arrow.right" : null,
                        Command = new AsyncCommand(ShowRequestTransferAsync)
                    }
                }
            };
        }

        #endregion
    }
}
