using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.FieldTypes;
using IxroVo.Models;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using IxroVo.ViewModels.Connection;
using ScrollView = IxroVo.Cms.ScrollView;

using DatePicker = IxroVo.Cms.DatePicker;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.Blocks.Connection
{
    /// <summary>
    /// A block that allows the creation of <see cref="Rock.Model.ConnectionRequest"/> entities.
    /// </summary>
    [BlockTypeGuid( "1380115A-B3F0-49BC-A6BC-432A59DC27A2" )]
    public class AddConnectionRequest : BlockBase<Configuration, AddConnectionRequestViewModel>,
        IAttachedListener,
        ICoverSheetAware
    {
        #region Fields

        /// <summary>
        /// The field container containing the initial RockFields used for the form
        /// </summary>
        private FieldContainer _fieldContainer;

        /// <summary>
        /// The internal ViewModel that will be used as the base object for the BindingContext
        /// </summary>
        private InternalViewModel _viewModel = new InternalViewModel();

        /// <summary>
        /// Dictionary of attribute fields and the rock field they map to in the field container
        /// </summary>
        private Dictionary<ClientEditableAttributeValueViewModel, IRockField> _attributeFields = new Dictionary<ClientEditableAttributeValueViewModel, IRockField>();

        #endregion

        #region Properties

        /// <summary>
        /// The ID of the requester for the connection request
        /// </summary>
        protected string RequesterId => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.RequesterId );

        /// <summary>
        /// The ID of connection type to display for the connection request
        /// </summary>
        protected string ConnectionTypeId => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ConnectionTypeId );

        /// <summary>
        /// The ID of the connection opportunity to display for the connection request
        /// </summary>
        protected string ConnectionOpportunityId => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ConnectionOpportunityId );

        /// <summary>
        /// The ID of the connector to preselect for this connection request
        /// </summary>
        protected string ConnectorId => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.ConnectorId );

        /// <summary>
        /// The ID of the campus to preselect for the connection request
        /// </summary>
        protected string CampusId => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.CampusId );

        /// <summary>
        /// The comment to preseed for the connection request
        /// </summary>
        protected string Comments => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKey.Comments );

        /// <summary>
        /// Gets or sets the form validation summary
        /// </summary>
        protected Validator ValidationSummary { get; set; }

        #endregion

        #region Keys

        /// <summary>
        /// Keys to use for the page parameters
        /// </summary>
        public static class PageParameterKey
        {
            public const string RequesterId = "RequesterId";

            public const string ConnectionTypeId = "ConnectionTypeId";

            public const string ConnectionOpportunityId = "ConnectionOpportunityId";

            public const string ConnectorId = "ConnectorId";

            public const string CampusId = "CampusId";

            public const string Comments = "Comments";
        }

        #endregion

        #region Value Converters

        /// <summary>
        /// The converter used to convert a list of ListItemBagBindables to PickerItems
        /// </summary>
        private IValueConverter _listItemBagItemSourcePickerConverter =
            new CustomValueConverter<IList<ListItemBagBindable>, List<PickerItem>>( items => GetPickerItemsFromListBags( items ) );

        /// <summary>
        /// The converter used to convert a list of ListItemBagBindables to PickerItems with a blank item at the start.
        /// </summary>
        private IValueConverter _listItemBagItemSourcePickerWithBlankItemConverter =
            new CustomValueConverter<IList<ListItemBagBindable>, List<PickerItem>>( items => GetPickerItemsFromListBags( items, true ) );

        /// <summary>
        /// The converter used to convert a list of PlacementGroupBagBindable (which inherits from ListItemBagBindable) to PickerItems with a blank item at the start.
        /// </summary>
        private IValueConverter _placeGroupItemSourcePickerWithBlankItemConverter =
            new CustomValueConverter<IList<PlacementGroupBagBindable>, List<PickerItem>>( items => GetPickerItemsFromListBags( items.Cast<ListItemBagBindable>().ToList(), true ) );

        /// <summary>
        /// The converter used to convert a list of RoleItemBagBindable (which inherits from ListItemBagBindable) to PickerItems.
        /// </summary>
        private IValueConverter _rolesItemsSourcePickerItemConverter =
            new CustomValueConverter<IList<RoleItemBagBindable>, List<PickerItem>>( items => GetPickerItemsFromListBags( items.Cast<ListItemBagBindable>().ToList() ) );

        /// <summary>
        /// The converter used to check if a value is not null and whitespace
        /// </summary>
        private IValueConverter _stringIsNotNullOrWhiteSpaceConverter = new StringIsNotNullOrWhiteSpaceConverter();

        /// <summary>
        /// The converter used to inverse a boolean value.
        /// </summary>
        private IValueConverter _inverseBooleanConverter = new InverseBooleanConverter();

        /// <summary>
        /// The converter used to combine all the boolean values and return whether or not all of them are true.
        /// </summary>
        private IMultiValueConverter _allTrueMultiConverter = new AllTrueMultiConverter();

        /// <summary>
        /// The converter used to convert a list of ConnectorBagBindable for the connector picker.
        /// </summary>
        private IValueConverter _connectorItemsSourcePickerItemConverter = new CustomValueConverter<IList<ConnectorBagBindable>, List<PickerItem>>( items => GetPickerItemsFromListBags( items.Cast<ListItemBagBindable>().ToList(), true ) );

        #endregion

        #region Constructors

        public AddConnectionRequest()
        {
            // Allow subscribing to the opening and closing of the keyboard.
            var keyboardEffect = new OnKeyboardListenerEffect();
            keyboardEffect.KeyboardWillShow += KeyboardEffect_KeyboardWillShow;
            keyboardEffect.KeyboardWillHide += KeyboardEffect_KeyboardWillHide;
            Effects.Add( keyboardEffect );

            // An effect so that the block can receive the OnAttachedToWindow lifecycle event.
            Effects.Add( new OnAttachedListenerEffect() );

            // Let the content expand so scrolling is available or the content has more room if necessary.
            Expands = true;
        }

        #endregion

        #region Base Overrides

        /// <summary>
        /// Called when the view has loaded and the field should be initialized with their information.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            // Defaults must be in place before any fetch or binding, because later getters
            // (States, PlacementGroupMemberRoles, DisplayedConnectors) enumerate these lists and
            // would throw on null.
            InitializeInternalViewModel();

            // With a pre-select template, the template replaces the form entirely and nothing is
            // fetched until the template invokes ShowFieldsForOpportunity.
            if ( ViewModel.ConfigurationValues.HasOpportunityPreSelectTemplate )
            {
                var content = await GetOpportunitiesTemplate();

                // An empty template leaves the block with no content at all;
                // GetOpportunitiesTemplate has already shown a toast in that case.
                if ( content.IsNullOrWhiteSpace() )
                {
                    return;
                }

                var headlessPage = new ContentView().WrapAndLoadFromXaml( content );
                // The template binds against a wrapper of the block's BindingContext, so it can
                // still reach the block's data while also getting the ShowFieldsForOpportunity
                // command.
                headlessPage.BindingContext = new OpportunitiesTemplateViewModel( BindingContext )
                {
                    ShowFieldsForOpportunity = new AsyncCommand<string>( async guid =>
                    {
                        _viewModel.SelectedOpportunityId = guid;
                        // The opportunity is also written into the query string because the
                        // ConnectionOpportunityId property reads from there, and
                        // GetConnectionOpportunityField uses it to show a literal instead of a
                        // picker.
                        RockPageView.QueryStringParams.AddOrReplace( PageParameterKey.ConnectionOpportunityId, guid );
                        // Without a requester there is nothing to fetch yet; the person picker
                        // triggers the load once someone is chosen.
                        if ( RequesterId.IsNotNullOrWhiteSpace() )
                        {
                            await GetConnectionRequestDataAsync();
                        }
                        // ConfigureContent replaces the template view with the real form.
                        ConfigureContent();
                    } )
                };

                Content = headlessPage;
            }
            else
            {
                // GetInitialData must finish before ConfigureContent, because the requester
                // literal and the type and opportunity fields are built from the data it loads.
                await GetInitialData();
                ConfigureContent();
            }
        }

        /// <summary>
        /// Gets the opportunities lavaTemplate used to select necessary data for an opportunity.
        /// </summary>
        /// <returns>A string, or an empty string if unsuccessful.</returns>
        private async Task<string> GetOpportunitiesTemplate()
        {
            var result = await InvokeBlockActionAsync<GetOpportunityTemplateResponseBag>( "GetOpportunitiesTemplate" );

            if ( !result.IsSuccess || result.Data == null )
            {
                await ToastHelper.ShowToastAsync( "There was an error retrieving the opportunity template.", ToastHelper.ToastDuration.Short );
                // An empty string tells OnLoadAsync to stop; callers must not treat it as a valid
                // template.
                return "";
            }

            return result.Data.Template;
        }

        #endregion

        #region Internal ViewModel

        /// <summary>
        /// Internal ViewModel that will be used as the base object for the block's BindingContext
        /// </summary>
        internal class InternalViewModel : ViewModelBindableObject
        {
            public InternalViewModel()
            {

            }

            #region Selected Values

            /// <summary>
            /// The ConnectionTypeId the user has selected in the form
            /// </summary>
            public string SelectedTypeId
            {
                // These backing values go through ViewModelBindableObject; raising change events
                // for the derived properties below is what keeps the bound pickers in step.
                get => GetValue<string>();
                set
                {
                    SetValue( value );

                    // Changing the type changes which states are offered and whether the follow-up
                    // date applies, so both computed properties are re-announced.
                    OnPropertyChanged( nameof( ShowFutureFollowupDatePicker ) );
                    OnPropertyChanged( nameof( States ) );
                }
            }

            /// <summary>
            /// The connection opportunity ID the user has selected in the form
            /// </summary>
            public string SelectedOpportunityId
            {
                get => GetValue<string>();
                set
                {
                    SetValue( value );

                    // The literal for a fixed opportunity shows SelectedOpportunityName, so it
                    // must be refreshed whenever the ID changes.
                    OnPropertyChanged( nameof( SelectedOpportunityName ) );
                }
            }

            /// <summary>
            /// The connector ID the user has selected in the form
            /// </summary>
            public string SelectedConnectorId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The ConnectionStatusId the user has selected in the form
            /// </summary>
            public string SelectedStatusId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The PlacementGroupId the user has selected in the form
            /// </summary>
            public string SelectedPlacementGroupId
            {
                get => GetValue<string>();
                set
                {
                    SetValue( value );

                    // The role list, role visibility and status visibility all depend on the
                    // selected group, so each is re-announced here.
                    OnPropertyChanged( nameof( PlacementGroupMemberRoles ) );
                    OnPropertyChanged( nameof( ShowPlacementGroupRoleField ) );
                    OnPropertyChanged( nameof( ShowPlacementGroupMemberStatusField ) );
                }
            }

            /// <summary>
            /// The GroupMemberRoleId the user has selected in the form
            /// </summary>
            public string SelectedGroupMemberRoleId
            {
                get => GetValue<string>();
                set
                {
                    SetValue( value );

                    // Statuses come from the selected role, so the status list is re-announced
                    // when the role changes.
                    OnPropertyChanged( nameof( PlacementGroupMemberRoleStatuses ) );
                }
            }

            /// <summary>
            /// The GroupMemberRoleStatusValue the user has selected in the form
            /// </summary>
            public string SelectedGroupMemberStatusValue
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The CampusId the user has selected in the form
            /// </summary>
            public string SelectedCampusId
            {
                get => GetValue<string>();
                set
                {
                    SetValue( value );

                    // Connectors and placement groups are filtered by campus, so their pickers'
                    // sources are re-announced on every campus change.
                    OnPropertyChanged( nameof( DisplayedConnectors ) );
                    OnPropertyChanged( nameof( DisplayedPlacementGroups ) );
                    OnPropertyChanged( nameof( ShowPlacementGroupField ) );
                }
            }

            /// <summary>
            /// The ConnectionState the user has selected in the form
            /// </summary>
            public ConnectionState ConnectionState
            {
                get => GetValue<ConnectionState>();
                set
                {
                    SetValue( value );

                    // The follow-up date picker is shown only for the FutureFollowUp state, so its
                    // visibility is re-evaluated here.
                    OnPropertyChanged( nameof( ShowFutureFollowupDatePicker ) );
                }
            }

            /// <summary>
            /// The comment the user entered in for the connection request
            /// </summary>
            public string Comments
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The future follow up date the user has selected in the form
            /// </summary>
            public DateTimeOffset? FutureFollowupDate
            {
                get => GetValue<DateTimeOffset?>();
                set => SetValue( value );
            }

            #endregion

            #region Additional Values

            /// <summary>
            /// The bound name for the type
            /// </summary>
            public string SelectedTypeName
            {
                get
                {
                    // An unknown or empty type ID gives an empty name rather than null, so the
                    // bound literal never shows a null value.
                    var foundType = ConnectionTypes.FirstOrDefault( t => t.Value == SelectedTypeId );

                    if ( foundType == null )
                    {
                        return string.Empty;
                    }

                    return foundType.Text;
                }
            }

            /// <summary>
            /// The bound name for the opportunity
            /// </summary>
            public string SelectedOpportunityName
            {
                get
                {
                    // Requires Opportunities to be non-null; InitializeInternalViewModel sets an
                    // empty collection before any binding reads this.
                    var foundOpportunity = Opportunities.FirstOrDefault( o => o.Value == SelectedOpportunityId );

                    if ( foundOpportunity == null )
                    {
                        return string.Empty;
                    }

                    return foundOpportunity.Text;
                }
            }

            /// <summary>
            /// The ID of the person on whos behalf the current person is submitting the request
            /// </summary>
            public string RequesterId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The representation of the requester for the request,
            /// where the value is the Guid of the requester.
            /// </summary>
            public ListItemViewModel Requester
            {
                get => GetValue<ListItemViewModel>();
                set => SetValue( value );
            }

            /// <summary>
            /// Whether or not there are any opportunities available.
            /// </summary>
            public bool HasOpportunities => Opportunities.Any();

            /// <summary>
            /// A list of placement groups based on the currently selected campus
            /// </summary>
            public IList<PlacementGroupBagBindable> DisplayedPlacementGroups
            {
                get
                {
                    if ( PlacementGroups == null )
                    {
                        return new List<PlacementGroupBagBindable>();
                    }

                    // The selected campus is matched against the local campus list by IdKey; an ID
                    // not in that list is treated the same as no campus.
                    var localCampuses = LocalCampusService.All();
                    var selectedCampus = localCampuses.FirstOrDefault( c => c.IdKey == SelectedCampusId );

                    // If no campus is selected, return all placement groups
                    if ( selectedCampus == null )
                    {
                        return PlacementGroups;
                    }
                    else
                    {
                        // Groups without a campus are excluded once a campus is chosen; for
                        // example, with campus A selected, groups for A pass while groups for B
                        // and groups with no campus are dropped.
                        return PlacementGroups.Where( pg => pg.Campus != null && pg.Campus.Value == selectedCampus.IdKey ).ToList();
                    }
                }
            }

            #endregion

            #region Dynamic Requested Data

            /// <summary>
            /// A list of connection types where the value is the Guid of the connection type.
            /// For editing a connection request in the future, this list should be static.
            /// </summary>
            public IList<ConnectionTypeListItemBagBindable> ConnectionTypes
            {
                get => GetValue<IList<ConnectionTypeListItemBagBindable>>();
                set => SetValue( value );
            }

            /// <summary>
            /// A list of connection opportunities where the value is the Guid of the connection type.
            /// For editing a connection, this list will contain the single item that matches
            /// its connection opportunity.
            /// </summary>
            public IList<ListItemBagBindable> Opportunities
            {
                // The value is always stored as an ObservableCollection by the setter, so reading
                // it back with that type is consistent.
                get => GetValue<ObservableCollection<ListItemBagBindable>>();
                set
                {
                    // If we already have a collection, unsubscribe from it's collection changed event.
                    var currentCollection = GetValue<ObservableCollection<ListItemBagBindable>>();

                    if ( currentCollection != null )
                    {
                        currentCollection.CollectionChanged -= Opportunities_CollectionChanged;
                    }

                    // If the item being set is an ObservableCollection, then set it and subscribe
                    // to the CollectionChanged event.
                    if ( value is ObservableCollection<ListItemBagBindable> collection )
                    {
                        collection.CollectionChanged += Opportunities_CollectionChanged;
                        SetValue( value );
                    }
                    else
                    {
                        // Since it's not an ObservableCollection, recreate it as one,
                        // set it, and subscribe to the CollectionChanged event.
                        collection = new ObservableCollection<ListItemBagBindable>( value );
                        collection.CollectionChanged += Opportunities_CollectionChanged;
                        SetValue( collection );
                    }

                    // Raised after every assignment, because an empty-to-filled swap changes
                    // visibility for most fields through GetFieldVisibilityBindingFromOpportunity.
                    OnPropertyChanged( nameof( HasOpportunities ) );
                }
            }

            /// <summary>
            /// A list of statuses where the value is the Guid of the status.
            /// This list is dependent on the Connection Type.
            /// </summary>
            public IList<ListItemBagBindable> Statuses
            {
                get => GetValue<IList<ListItemBagBindable>>();
                set => SetValue( value );
            }

            /// <summary>
            /// A list of connectors based on the currently selected campus
            /// </summary>
            public IList<ConnectorBagBindable> DisplayedConnectors
            {
                get
                {
                    // With no campus chosen, every connector is offered. With a campus chosen, a
                    // connector stays if its group has no campus, its campus matches, or it is the
                    // current person.
                    if ( Connectors.Any() && SelectedCampusId.IsNotNullOrWhiteSpace() )
                    {
                        // Requires Connectors to be non-null; InitializeInternalViewModel and
                        // ResetViewState always assign a list.
                        return Connectors.Where( cvm =>
                            cvm.ConnectorGroupCampusId.IsNullOrWhiteSpace()
                            || cvm.ConnectorGroupCampusId == SelectedCampusId
                            || ( cvm.Value?.ToStringSafe() == AppState.Current.CurrentPerson.IdKey )
                        ).ToList();
                    }

                    return Connectors;
                }
                set => SetValue( value );
            }

            /// <summary>
            /// Represents a list of <see cref="ListItemBagBindable"/> objects that should be used as the default connectors.
            /// </summary>
            public IList<ListItemBagBindable> DefaultConnectors
            {
                get => GetValue<IList<ListItemBagBindable>>();
                set => SetValue( value );
            }

            /// <summary>
            /// The connector to select when the connector list is shown and the selected campus changes.
            /// </summary>
            public string DefaultConnector
            {
                get
                {
                    // DefaultConnectors can be null when the server omits it, because it is copied
                    // with a null-conditional.
                    if ( DefaultConnectors == null || !DefaultConnectors.Any() )
                    {
                        return string.Empty;
                    }

                    if ( SelectedCampusId.IsNotNullOrWhiteSpace() )
                    {
                        // Get the campus connector given the campus id.
                        return DefaultConnectors.FirstOrDefault( c => c.Category == SelectedCampusId )?.Value;
                    }

                    return string.Empty;
                }
            }

            /// <summary>
            /// A list of connectors where the value is the Guid of the connector.
            /// This list is dependent on the Connection Opportunity.
            /// </summary>
            public IList<ConnectorBagBindable> Connectors
            {
                get => GetValue<IList<ConnectorBagBindable>>();
                set
                {
                    SetValue( value );

                    OnPropertyChanged( nameof( DisplayedConnectors ) );
                }
            }

            /// <summary>
            /// A list of state fields to display based on the Connection Type
            /// </summary>
            public IList<ListItemBagBindable> States
            {
                get
                {
                    // All enum values are taken first and then trimmed, so a state added to
                    // ConnectionState later will appear here by default.
                    var states = Enum.GetValues( typeof( ConnectionState ) ).Cast<ConnectionState>();
                    var selectedConnectionType = ConnectionTypes.FirstOrDefault( t => t.Value == SelectedTypeId );

                    if ( selectedConnectionType == null )
                    {
                        return new List<ListItemBagBindable>();
                    }

                    // If the connection type does not have waiting follow up enabled, remove waiting follow up from the statuses.
                    if ( !selectedConnectionType.EnableFutureFollowup )
                    {
                        // FutureFollowUp is offered only when the selected type enables it, which
                        // also keeps the date picker hidden for other types.
                        states = states.Where( s => s != ConnectionState.FutureFollowUp );
                    }

                    // Remove Connected from the list of states.
                    states = states.Where( s => s != ConnectionState.Connected );

                    return states.Select( s => new ListItemBagBindable
                    {
                        Text = s.ConvertToString(),
                        Value = s.ConvertToInt().ToString()
                    } ).ToList();
                }
            }

            /// <summary>
            /// A list attributes that have already been converted to client editable attributes.
            /// This list is dependent on the Connection Opportunity.
            /// </summary>
            public List<ClientEditableAttributeValueViewModel> Attributes
            {
                get => GetValue<List<ClientEditableAttributeValueViewModel>>();
                set => SetValue( value );
            }

            /// <summary>
            /// A list of placement groups where the value is the Guid of the placement group.
            /// This list is dependent on the Connection Opportunity.
            /// </summary>
            public IList<PlacementGroupBagBindable> PlacementGroups
            {
                get => GetValue<IList<PlacementGroupBagBindable>>();
                set
                {
                    SetValue( value );

                    // Visibility of the placement group picker depends on the filtered list, so
                    // both derived properties are re-announced when the list is replaced.
                    OnPropertyChanged( nameof( DisplayedPlacementGroups ) );
                    OnPropertyChanged( nameof( ShowPlacementGroupField ) );
                }
            }

            /// <summary>
            /// A list of group member roles where the value is the Guid of the role.
            /// </summary>
            public IList<RoleItemBagBindable> PlacementGroupMemberRoles
            {
                get
                {
                    // An empty or unknown group ID gives an empty role list rather than null, so
                    // the bound picker always gets a list.
                    var selectedPlacementGroup = PlacementGroups.FirstOrDefault( pg => pg.Value == SelectedPlacementGroupId );

                    if ( selectedPlacementGroup == null )
                    {
                        return new List<RoleItemBagBindable>();
                    }

                    var roles = selectedPlacementGroup.Roles;

                    // Roles are narrowed to the group's own group type, whether or not a campus is
                    // selected.
                    roles = roles.Where( r => r.GroupTypeId == selectedPlacementGroup.GroupTypeId ).ToList();

                    return roles;
                }
            }

            /// <summary>
            /// If the selected group member role has statuses, they'll be shown to the user
            /// </summary>
            public IList<ListItemBagBindable> PlacementGroupMemberRoleStatuses
            {
                get
                {
                    var memberRole = PlacementGroupMemberRoles.FirstOrDefault( r => r.Value == SelectedGroupMemberRoleId );

                    if ( memberRole == null )
                    {
                        return new List<ListItemBagBindable>();
                    }

                    // Statuses come from the role's list as copied by CopyFromBag, so a role with
                    // no statuses gives an empty list rather than null.
                    return memberRole.Statuses;
                }
            }

            /// <summary>
            /// Whether or not the keyboard is open.
            /// </summary>
            public bool IsKeyboardOpen
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Whether or not the future followup date picker should be shown to the user.
            /// </summary>
            public bool ShowFutureFollowupDatePicker
            {
                get
                {
                    var connectionType = ConnectionTypes.FirstOrDefault( t => t.Value == SelectedTypeId );

                    if ( connectionType == null )
                    {
                        return false;
                    }

                    // Both conditions are needed: the FutureFollowUp state alone is not enough if
                    // the type has follow-up disabled.
                    return ConnectionState == ConnectionState.FutureFollowUp && connectionType.EnableFutureFollowup;
                }
            }

            /// <summary>
            /// Whether or not the save button should be displayed.
            /// </summary>
            public bool ShowSaveButton
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Whether or not the placement group field should be displayed.
            /// </summary>
            public bool ShowPlacementGroupField => DisplayedPlacementGroups.Any();

            /// <summary>
            /// Whether or not the placement group role field should be displayed.
            /// </summary>
            public bool ShowPlacementGroupRoleField
            {
                get
                {
                    var selectedGroup = PlacementGroups.FirstOrDefault( pg => pg.Value == SelectedPlacementGroupId );

                    if ( selectedGroup == null )
                    {
                        return false;
                    }

                    // The role picker appears only when there is a real choice; with a single role
                    // the user is never asked.
                    return PlacementGroupMemberRoles.Count > 1;
                }
            }

            /// <summary>
            /// Whether or not the placement group member status field should be displayed.
            /// </summary>
            public bool ShowPlacementGroupMemberStatusField
            {
                get
                {
                    var selectedGroup = PlacementGroups.FirstOrDefault( pg => pg.Value == SelectedPlacementGroupId );

                    if ( selectedGroup == null )
                    {
                        return false;
                    }

                    // As with roles, the status picker appears only when there are at least two
                    // statuses to choose from.
                    return PlacementGroupMemberRoleStatuses.Count > 1;
                }
            }

            /// <summary>
            /// Keeps HasOpportunities in step when items are added to or removed from the current
            /// collection, not only when it is replaced.
            /// </summary>
            void Opportunities_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
            {
                OnPropertyChanged( nameof( HasOpportunities ) );
            }

            #endregion
        }

        #endregion

        #region Model Bag Bindables

        /// <summary>
        /// A model bindable version of the ClientConnectionTypeViewModel to be used within the View Model
        /// </summary>
        internal class ConnectionTypeListItemBagBindable : ListItemBagBindable
        {
            /// <summary>
            /// Whether the connection type has waiting follow up enabled
            /// </summary>
            public bool EnableFutureFollowup
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }

            /// <summary>
            /// Converts a ListItemBag to a ConnectionTypeListItemBagBindable so that it can be used within the View Model
            /// </summary>
            /// <param name="bag">The bag to that should be copied from</param>
            /// <returns></returns>
            public static ConnectionTypeListItemBagBindable CopyFromBag( ConnectionTypeListItemBag bag )
            {
                // Category is copied here, unlike the other bag conversions, which copy only the
                // fields their bindables declare.
                return new ConnectionTypeListItemBagBindable()
                {
                    Text = bag.Text,
                    Value = bag.Value,
                    Category = bag.Category,
                    EnableFutureFollowup = bag.EnableFutureFollowup
                };
            }
        }

        /// <summary>
        /// A model bindable version of the PlacementGroupBag which inherits from ListItemBagBindable to be used within the View Model
        /// </summary>
        internal class PlacementGroupBagBindable : ListItemBagBindable
        {
            /// <summary>
            /// The campus associated with this placement group
            /// </summary>
            public ListItemBagBindable Campus
            {
                get => GetValue<ListItemBagBindable>();
                set => SetValue( value );
            }

            /// <summary>
            /// A list of roles associated with this placement group
            /// </summary>
            public List<RoleItemBagBindable> Roles
            {
                get => GetValue<List<RoleItemBagBindable>>();
                set => SetValue( value );
            }

            /// <summary>
            /// The parent group's group type ID
            /// </summary>
            public string GroupTypeId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// Converts a PlacementGroupListItemBag to a PlacementGroupBagBindable so that it can be used within the View Model
            /// </summary>
            /// <param name="bag">The bag to that should be copied from</param>
            /// <returns></returns>
            public static PlacementGroupBagBindable CopyFromBag( PlacementGroupListItemBag bag )
            {
                return new PlacementGroupBagBindable()
                {
                    Text = bag.Text,
                    Value = bag.Value,
                    Campus = bag.Campus != null ? ListItemBagBindable.CopyFromBag( bag.Campus ) : null,
                    Roles = bag.Roles.Select( r => RoleItemBagBindable.CopyFromBag( r ) ).ToList(),
                    GroupTypeId = bag.GroupTypeId
                };
            }
        }

        /// <summary>
        /// A model bindable version of the RoleItemBag which inherits from ListItemBagBindable to be used within the View Model
        /// </summary>
        internal class RoleItemBagBindable : ListItemBagBindable
        {
            /// <summary>
            /// The group type ID of the parent group
            /// </summary>
            public string GroupTypeId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// If this role has statuses, this property will have the value
            /// </summary>
            public List<ListItemBagBindable> Statuses { get; set; }

            /// <summary>
            /// Converts a RoleItemBag to a RoleItemBagBindable so that it can be used within the View Model
            /// </summary>
            /// <param name="bag">The bag to that should be copied from</param>
            /// <returns></returns>
            public static RoleItemBagBindable CopyFromBag( RoleItemBag bag )
            {
                return new RoleItemBagBindable()
                {
                    Text = bag.Text,
                    GroupTypeId = bag.GroupTypeId,
                    Value = bag.Value,
                    Statuses = bag.Statuses.Select( s => ListItemBagBindable.CopyFromBag( s ) ).ToList()
                };
            }
        }

        /// <summary>
        /// A model bindable version of the ConnectorBag which inherits from ListItemBagBindable to be used within the View Model
        /// </summary>
        internal class ConnectorBagBindable : ListItemBagBindable
        {
            /// <summary>
            /// The first name of the connector
            /// </summary>
            public string FirstName
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The last name of the connector
            /// </summary>
            public string LastName
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The campus ID associated with this connector
            /// </summary>
            public string ConnectorGroupCampusId
            {
                get => GetValue<string>();
                set => SetValue( value );
            }

            /// <summary>
            /// The campus unqiue identifier associated with this connector
            /// </summary>
            public Guid? CampusGuid
            {
                get => GetValue<Guid?>();
                set => SetValue( value );
            }

            /// <summary>
            /// Converts a ConnectorBag to a ConnectorBagBindable so that it can be used within the View Model
            /// </summary>
            /// <param name="bag">The bag to that should be copied from</param>
            /// <returns></returns>
            public static ConnectorBagBindable CopyFromBag( ConnectorBag bag )
            {
                return new ConnectorBagBindable()
                {
                    Text = bag.Text,
                    Value = bag.Value,
                    FirstName = bag.FirstName,
                    LastName = bag.LastName,
                    ConnectorGroupCampusId = bag.ConnectorGroupCampusId,
                    CampusGuid = bag.CampusGuid
                };
            }
        }

        #endregion

        #region View Methods

        /// <summary>
        /// Initializes the internal view model's default values.
        /// </summary>
        private void InitializeInternalViewModel()
        {
            // These values are seeded from the page parameters, so a link can pre-fill the form;
            // the lists start empty so every getter can enumerate them safely.
            _viewModel.SelectedOpportunityId = ConnectionOpportunityId;
            _viewModel.SelectedTypeId = ConnectionTypeId;
            _viewModel.SelectedCampusId = CampusId;
            _viewModel.RequesterId = RequesterId;
            _viewModel.Comments = Comments;
            _viewModel.ConnectionTypes = new List<ConnectionTypeListItemBagBindable>();
            _viewModel.Opportunities = new ObservableCollection<ListItemBagBindable>();
            _viewModel.Statuses = new List<ListItemBagBindable>();
            _viewModel.Connectors = new List<ConnectorBagBindable>();
            _viewModel.Attributes = new List<ClientEditableAttributeValueViewModel>();
            _viewModel.PlacementGroups = new List<PlacementGroupBagBindable>();
        }

        /// <summary>
        /// Loads the data for the initial form.
        /// </summary>
        private async Task GetInitialData()
        {
            // With no requester, no data is loaded. Only the person picker is shown, and choosing
            // someone runs this method again.
            if ( _viewModel.RequesterId.IsNullOrWhiteSpace() )
            {
                // Do nothing if we do not have a requester.
                return;
            }

            // The query-string values decide how much to load. With an opportunity ID, the
            // opportunity's data is fetched directly, whether or not a type was given. With a type
            // but no opportunity, the type's opportunities are listed. With neither, the types are
            // listed.
            if ( ConnectionTypeId.IsNotNullOrWhiteSpace() )
            {
                // The connection type is present.
                if ( ConnectionOpportunityId.IsNotNullOrWhiteSpace() )
                {
                    // The connection opportunity is present.
                    await GetConnectionRequestDataAsync();
                }
                else
                {
                    // The connection opportunity is not present.
                    await GetConnectionOpportunitiesAsync();
                }
            }
            else
            {
                // The connection type is not present.
                if ( ConnectionOpportunityId.IsNotNullOrWhiteSpace() )
                {
                    // The connection opportunity is present.
                    await GetConnectionRequestDataAsync();
                }
                else
                {
                    // The connection opportunity is not present.
                    await GetConnectionTypes();
                }
            }
        }

        /// <summary>
        /// Retrieves the connection types that the person is allowed to access.
        /// </summary>
        private async Task GetConnectionTypes()
        {
            var parameters = new Dictionary<string, object>
            {
                ["RequestBag"] = new GetConnectionTypesRequestBag
                {
                    RequesterId = _viewModel.RequesterId
                }
            };

            var result = await InvokeBlockActionAsync<GetConnectionTypesResponseBag>( "GetConnectionTypes", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                if ( result.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ToastHelper.ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error retrieving your connection types.", ToastHelper.ToastDuration.Short );
                }

                return;
            }

            _viewModel.Requester = result.Data.Requester;
            _viewModel.ConnectionTypes = result.Data.ConnectionTypes.Select( t => ConnectionTypeListItemBagBindable.CopyFromBag( t ) ).ToList();

            // If there is only one connection type and none was given, select it and retrieve its opportunities.
            if ( _viewModel.ConnectionTypes.Count == 1 && ConnectionTypeId.IsNullOrWhiteSpace() )
            {
                _viewModel.SelectedTypeId = _viewModel.ConnectionTypes.First().Value;

                await GetConnectionOpportunitiesAsync();
            }
            else
            {
                // When several types exist, any type already on the view model is replaced by the
                // query-string value, which may be empty; an empty value makes the type picker
                // appear.
                _viewModel.SelectedTypeId = ConnectionTypeId;
            }
        }

        /// <summary>
        /// Retrieves the connection opportunities that the person is allowed to access based on the connection type ID selected.
        /// </summary>
        private async Task GetConnectionOpportunitiesAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                ["RequestBag"] = new GetConnectionOpportunitiesRequestBag
                {
                    ConnectionTypeId = _viewModel.SelectedTypeId,
                    RequesterId = _viewModel.RequesterId
                }
            };

            var result = await InvokeBlockActionAsync<GetConnectionOpportunitiesResponseBag>( "GetConnectionOpportunities", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                if ( result.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ToastHelper.ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error retrieving your connection opportunities.", ToastHelper.ToastDuration.Short );
                }

                return;
            }

            _viewModel.Opportunities = result.Data.ConnectionOpportunities.Select( o => ListItemBagBindable.CopyFromBag( o ) ).ToList();

            // This fallback covers a known type with no type list loaded, so SelectedTypeName has
            // an entry to show.
            if ( _viewModel.ConnectionTypes == null || !_viewModel.ConnectionTypes.Any() )
            {
                _viewModel.ConnectionTypes = new List<ConnectionTypeListItemBagBindable> { ConnectionTypeListItemBagBindable.CopyFromBag( result.Data.ConnectionType ) };
            }

            _viewModel.Requester = result.Data.Requester;
        }

        /// <summary>
        /// Retrieves the data required for the an opportunity.
        /// </summary>
        private async Task GetConnectionRequestDataAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                ["RequestBag"] = new GetConnectionRequestDataRequestBag
                {
                    ConnectionOpportunityId = _viewModel.SelectedOpportunityId,
                    RequesterId = _viewModel.RequesterId
                }
            };

            var result = await InvokeBlockActionAsync<GetConnectionRequestDataResponseBag>( "GetConnectionRequestData", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                if ( result.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ToastHelper.ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error retrieving your connection request data.", ToastHelper.ToastDuration.Short );
                }

                return;
            }

            _viewModel.Statuses = result.Data.Statuses.Select( s => ListItemBagBindable.CopyFromBag( s ) ).ToList();
            _viewModel.Connectors = result.Data.Connectors.Select( c => ConnectorBagBindable.CopyFromBag( c ) ).ToList();
            _viewModel.DefaultConnectors = result.Data.DefaultConnectors?.Select( dc => ListItemBagBindable.CopyFromBag( dc ) ).ToList();

            // If we already have a default connector from a campus, we want to prioritize it.
            if ( ConnectorId.IsNotNullOrWhiteSpace() )
            {
                _viewModel.SelectedConnectorId = ConnectorId;
            }
            else if ( _viewModel.SelectedCampusId.IsNotNullOrWhiteSpace() )
            {
                // Runs only after Connectors and DefaultConnectors are assigned, because
                // DefaultConnector reads them; a campus with no default leaves the selection
                // unchanged.
                var connector = _viewModel.DefaultConnector;

                if ( connector.IsNotNullOrWhiteSpace() )
                {
                    _viewModel.SelectedConnectorId = connector;
                }
            }

            _viewModel.Attributes = result.Data.Attributes;
            // PlacementGroups are set after Connectors and the campus selection, so
            // DisplayedPlacementGroups already filters by the current campus when it is
            // re-announced.
            _viewModel.PlacementGroups = result.Data.PlacementGroups.Select( pg => PlacementGroupBagBindable.CopyFromBag( pg ) ).ToList();

            // Entering with only an opportunity ID leaves the type and opportunity lists empty;
            // they are filled from the response so the literals and the Save button's type check
            // work.
            if ( _viewModel.ConnectionTypes == null || !_viewModel.ConnectionTypes.Any() )
            {
                _viewModel.ConnectionTypes = new List<ConnectionTypeListItemBagBindable> { ConnectionTypeListItemBagBindable.CopyFromBag( result.Data.ConnectionType ) };
                _viewModel.SelectedTypeId = _viewModel.ConnectionTypes.First().Value;
            }

            // Opportunities is replaced here only when empty, so choosing from a loaded list keeps
            // the full list and the current selection.
            if ( _viewModel.Opportunities == null || !_viewModel.Opportunities.Any() )
            {
                _viewModel.Opportunities = new ObservableCollection<ListItemBagBindable> { ListItemBagBindable.CopyFromBag( result.Data.ConnectionOpportunity ) };
                _viewModel.SelectedOpportunityId = _viewModel.Opportunities.First().Value;
            }

            _viewModel.Requester = result.Data.Requester;
        }

        /// <summary>
        /// Saves the connection request.
        /// </summary>
        private async Task SaveRequestAsync()
        {
            // Refresh the validation summary and check if it's valid.
            // If it's not valid, stop processing the save.

            var validatorSummary = await ValidationSummary.ValidateVisibleControlsAsync();

            // Only visible controls are validated, so hidden fields such as the follow-up date do
            // not block the save while they are not shown.
            if ( !validatorSummary.IsValid )
            {
                return;
            }

            var request = new SaveConnectionRequestRequestBag
            {
                CampusId = _viewModel.SelectedCampusId,
                Comments = _viewModel.Comments,
                ConnectionOpportunityId = _viewModel.SelectedOpportunityId,
                ConnectionTypeId = _viewModel.SelectedTypeId,
                ConnectorId = _viewModel.SelectedConnectorId,
                RequesterId = _viewModel.RequesterId,
                StatusId = _viewModel.SelectedStatusId,
                FutureFollowupDate = _viewModel.FutureFollowupDate,
                State = _viewModel.ConnectionState,
                PlacementGroupId = _viewModel.SelectedPlacementGroupId,
                PlacementGroupMemberRoleId = _viewModel.SelectedGroupMemberRoleId,
                PlacementGroupMemberStatusValue = _viewModel.SelectedGroupMemberStatusValue.AsIntegerOrNull(),
                AttributeValues = GetAttributeValues(),
            };

            var parameters = new Dictionary<string, object>
            {
                ["requestBag"] = request
            };

            var result = await InvokeBlockActionAsync<SaveConnectionRequestResponseBag>( "SaveConnectionRequest", parameters );

            if ( !result.IsSuccess || result.Data == null )
            {
                if ( result.ErrorMessage.IsNotNullOrWhiteSpace() )
                {
                    await ToastHelper.ShowToastAsync( result.ErrorMessage, ToastHelper.ToastDuration.Short );
                }
                else
                {
                    await ToastHelper.ShowToastAsync( "There was an error saving your connection request.", ToastHelper.ToastDuration.Short );
                }

                return;
            }

            // Navigation only happens after a successful save; on failure the user stays on the
            // form with the toast.
            await ExecuteSaveNavigationAction( result.Data.Id );
        }

        /// <summary>
        /// Builds the block's content from the form fields, the validator and the buttons.
        /// </summary>
        private void ConfigureContent()
        {
            // The validator must exist before the field builders run, because each of them adds
            // its control to ValidationSummary.ControlsToValidate.
            GetValidator();

            var grid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // GetFieldContainer also stores _fieldContainer, which AddConnectionRequestFields
            // below relies on.
            View fieldsView = GetFieldContainer().AddCssClass( "mb-24" );

            // Only wrap the fields in a scroll view if the block is not already inside one.
            if ( !this.HasOuterScrollView() )
            {
                fieldsView = new ScrollView { Content = fieldsView };
            }

            // Without a requester only the requester picker is added here; the other fields are
            // appended after a person is chosen.
            if ( RequesterId.IsNotNullOrWhiteSpace() )
            {
                AddConnectionRequestFields();
            }

            grid.Add( fieldsView, 0, 0 );
            grid.Add( ValidationSummary, 0, 1 );

            var buttonStack = new VerticalStackLayout();

            var saveButton = GetSaveButton( false );
            // In a cover sheet the buttons may be supplied through GetPrimaryActionButton instead,
            // so the in-block button follows ShowSaveButton.
            saveButton.SetBinding( Button.IsVisibleProperty, new Binding( nameof( _viewModel.ShowSaveButton ), source: _viewModel ) );
            buttonStack.Add( saveButton );

            if ( ViewModel.ConfigurationValues.PostCancelAction != null )
            {
                buttonStack.Add( GetCancelButton( false ) );
            }

            grid.Add( buttonStack, 0, 2 );

            Content = grid;
        }

        /// <summary>
        /// Sets the validator on the XAML to the local object.
        /// </summary>
        /// <returns>View containing the validator</returns>
        private View GetValidator()
        {
            var validator = new Validator();

            ValidationSummary = validator;

            return validator;
        }

        /// <summary>
        /// Gets the FieldContainer for all of the RockFields that will exist in this form.
        /// </summary>
        private View GetFieldContainer()
        {
            var fieldContainer = new FieldContainer
            {
                FieldLayout = FieldLayout.Individual
            };

            fieldContainer.Fields.Add( GetRequesterField() );

            _fieldContainer = fieldContainer;

            return fieldContainer;
        }

        /// <summary>
        /// Adds the connection request rock fields to the field container
        /// </summary>
        private void AddConnectionRequestFields()
        {
            var fieldContainer = _fieldContainer;

            fieldContainer.Fields.Add( GetConnectionTypeField() );
            fieldContainer.Fields.Add( GetConnectionOpportunityField() );
            fieldContainer.Fields.Add( GetCampusField() );
            fieldContainer.Fields.Add( GetCommentsField() );
            GetStateFields().ForEach( fieldContainer.Fields.Add );
            fieldContainer.Fields.Add( GetStatusField() );
            fieldContainer.Fields.Add( GetConnectorField() );
            GetPlacementGroupFields().ForEach( fieldContainer.Fields.Add );
            GetAttributeFields().ForEach( fieldContainer.Fields.Add );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates and returns either a literal with the person name if the RequesterId attribute has a value, or
        /// returns a person picker if the RequesterID does not have a value
        /// </summary>
        /// <returns>IRockField containing either a literal or person picker</returns>
        private IRockField GetRequesterField()
        {
            IRockField field;

            // With no RequesterId parameter, the person is chosen here; with one, the name comes
            // from data already loaded, and stays empty when that load failed.
            if ( RequesterId.IsNullOrWhiteSpace() )
            {
                var personPicker = new PersonPicker
                {
                    Label = "Requester",
                    IsRequired = true,
                };

                // If the user selects someone, we can use the person's guid to make a request
                // which will give us the information that may be necessary
                // We have to register for this event since the requester is not known initially, only after they select
                // a person using the person picker
                personPicker.PropertyChanged += ( s, e ) =>
                {
                    if ( s is PersonPicker pp && e.PropertyName == nameof( PersonPicker.SelectedPerson ) )
                    {
                        if ( pp.SelectedPerson != null )
                        {
                            // The load is dispatched so it runs asynchronously on the UI
                            // dispatcher rather than inside the property-change callback, which
                            // cannot await.
                            Dispatcher.Dispatch( async () =>
                            {
                                // The picked person's Guid becomes the requester ID sent to the
                                // server in every later request.
                                _viewModel.RequesterId = pp.SelectedPerson.Guid.ToString();

                                await GetInitialData();

                                // The fields of an earlier pick are removed, with their
                                // validation, before they are built again for this person.
                                foreach ( var oldField in _fieldContainer.Fields.Skip( 1 ).ToList() )
                                {
                                    _fieldContainer.Fields.Remove( oldField );
                                    ValidationSummary.ControlsToValidate.Remove( oldField );
                                }

                                _attributeFields.Clear();

                                AddConnectionRequestFields();
                            } );
                        }
                    }
                };

                field = personPicker;

                ValidationSummary.ControlsToValidate.Add( field );
            }
            else
            {
                field = new Literal
                {
                    Label = "Requester",
                    Text = _viewModel.Requester?.Text
                };

                ValidationSummary.ControlsToValidate.Add( field );
            }

            return field;
        }

        /// <summary>
        /// Creates and returns either a literal with the connection type name if the ConnectionTypeId has a value, or
        /// returns a picker if ConnectionTypeId does not have a value
        /// </summary>
        /// <returns>IRockField containing either a picker or literal</returns>
        private IRockField GetConnectionTypeField()
        {
            IRockField field = null;

            // A picker is shown only when no type is chosen yet and there are at least two to pick
            // from; otherwise the type is fixed and shown as text.
            if ( _viewModel.SelectedTypeId.IsNullOrWhiteSpace() && _viewModel.ConnectionTypes.Count > 1 )
            {
                var connectionTypeDropdown = new Picker
                {
                    Label = "Type"
                };

                // The leading blank item lets the picker start with nothing selected, which keeps
                // the dependent fields hidden.
                connectionTypeDropdown.Items.Add( new PickerItem() );
                foreach ( var connectionType in _viewModel.ConnectionTypes )
                {
                    connectionTypeDropdown.Items.Add( new PickerItem()
                    {
                        Text = connectionType.Text,
                        Value = connectionType.Value
                    } );
                }

                connectionTypeDropdown.SelectedIndexChanged += ConnectionTypeField_SelectedIndexChanged;
                connectionTypeDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedTypeId ), source: _viewModel ) );

                field = connectionTypeDropdown;

                ValidationSummary.ControlsToValidate.Add( connectionTypeDropdown );
            }
            else
            {
                var typeLiteral = new Literal
                {
                    Label = "Type"
                };

                typeLiteral.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( _viewModel.SelectedTypeName ), source: _viewModel ) );

                field = typeLiteral;
            }

            return field;
        }

        /// <summary>
        /// Generates an edit field for each attribute whose field type is supported.
        /// </summary>
        /// <returns>List of IRockField, empty list if a field isn't supported.</returns>
        private List<IRockField> GetAttributeFields()
        {
            var fields = new List<IRockField>();

            // Attributes whose field type is not known on this device are skipped without an
            // error, so they are neither shown nor saved.
            foreach ( var attr in _viewModel.Attributes )
            {
                var fieldType = FieldType.GetFieldType( attr.FieldTypeGuid );

                if ( fieldType != null )
                {
                    var field = fieldType.GetEditView( attr.ConfigurationValues );

                    field.Label = attr.Name;
                    field.IsRequired = attr.IsRequired;

                    fieldType.SetEditValue( field, attr.ConfigurationValues, attr.Value );

                    fields.Add( field );

                    // Each attribute maps to its field here so GetAttributeValues and
                    // RemoveOldAttributeFields can find it later; adding the same attribute twice
                    // throws.
                    _attributeFields.Add( attr, field );

                    ValidationSummary.ControlsToValidate.Add( field );
                }
            }

            return fields;
        }

        /// <summary>
        /// Creates and returns either a literal with the connection opportunity name if the connection opportunity id has a value, or
        /// returns a picker if connection opportunity id does not have a value
        /// </summary>
        /// <returns>IRockField containing either a picker or literal</returns>
        private IRockField GetConnectionOpportunityField()
        {
            IRockField field;

            // This checks the page parameter, not the view model, so an opportunity chosen from
            // the template is shown as a fixed literal.
            if ( ConnectionOpportunityId.IsNullOrWhiteSpace() )
            {
                var opportunityDropdown = new Picker
                {
                    Label = "Opportunity",
                };

                opportunityDropdown.SelectedIndexChanged += ConnectionOpportunityField_SelectedIndexChanged;
                opportunityDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.Opportunities ), source: _viewModel, converter: _listItemBagItemSourcePickerWithBlankItemConverter ) );
                opportunityDropdown.SetBinding( Picker.IsVisibleProperty, new Binding( nameof( _viewModel.SelectedTypeId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter ) );

                opportunityDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedOpportunityId ), source: _viewModel ) );

                field = opportunityDropdown;

                ValidationSummary.ControlsToValidate.Add( field );
            }
            else
            {
                var opportunityLiteral = new Literal
                {
                    Label = "Opportunity"
                };

                opportunityLiteral.SetBinding( Microsoft.Maui.Controls.Label.TextProperty, new Binding( nameof( _viewModel.SelectedOpportunityName ), source: _viewModel ) );

                // If the SelectedTypeId is not null or whitespace, set this field's visibility to true
                opportunityLiteral.SetBinding( VisualElement.IsVisibleProperty, new Binding( nameof( _viewModel.SelectedTypeId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter ) );

                field = opportunityLiteral;
            }

            return field;
        }

        /// <summary>
        /// Gets a picker for the campus, using the campus' name and id to allow the user to choose which campus the connection request will be for
        /// </summary>
        /// <returns>IRockField containing a picker</returns>
        private IRockField GetCampusField()
        {
            var localCampuses = LocalCampusService.All();
            var campusPicker = new Picker
            {
                Label = "Campus"
            };

            // Add a blank item to the campus picker
            campusPicker.Items.Add( new PickerItem() );

            // Foreach campus that the user has permission to, add a new PickerItem for it
            foreach ( var campus in localCampuses )
            {
                campusPicker.Items.Add( new PickerItem()
                {
                    Text = campus.Name,
                    Value = campus.IdKey
                } );
            }

            // Campus visibility is bound to the opportunity only when at least one local campus
            // exists; otherwise the picker stays hidden for good.
            if ( localCampuses.Any() )
            {
                // If the user has access to at least 1 campus, show this field
                campusPicker.SetBinding( Picker.IsVisibleProperty, GetFieldVisibilityBindingFromOpportunity() );
            }
            else
            {
                // The user doesn't have access to any campuses, so don't show this field
                campusPicker.IsVisible = false;
            }

            campusPicker.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedCampusId ), source: _viewModel ) );

            campusPicker.SelectedIndexChanged += CampusPicker_SelectedIndexChanged;

            ValidationSummary.ControlsToValidate.Add( campusPicker );

            return campusPicker;
        }

        // Handles the SelectedCampusId picker after the selected value was changed.
        private void CampusPicker_SelectedIndexChanged( object sender, EventArgs e )
        {
            // If the connector was given and that value is intentionally being overridden
            // we don't want to change it.
            if ( ConnectorId.IsNotNullOrWhiteSpace() )
            {
                _viewModel.SelectedConnectorId = ConnectorId;
            }
            else if ( _viewModel.SelectedCampusId.IsNotNullOrWhiteSpace() )
            {
                // A campus with no default connector keeps whatever connector was selected before.
                var connector = _viewModel.DefaultConnector;

                if ( connector.IsNotNullOrWhiteSpace() )
                {
                    _viewModel.SelectedConnectorId = connector;
                }
            }
        }

        /// <summary>
        /// Gets an editor that will allow the person to enter comments
        /// </summary>
        /// <returns>An IRockField containing the ConnectionRequest Comments editor</returns>
        private IRockField GetCommentsField()
        {
            var editor = new TextEditor()
            {
                Label = "Comments",
                AutoSize = Microsoft.Maui.Controls.EditorAutoSizeOption.TextChanges,
                AutoSizeMinimumHeight = TextEditor.CalculateEditorHeight( 14, 3 ),
                AutoSizeMaximumHeight = TextEditor.CalculateEditorHeight( 14, 6 )
            };

            editor.SetBinding( Editor.IsVisibleProperty, GetFieldVisibilityBindingFromOpportunity() );

            editor.SetBinding( Editor.TextProperty, new Binding( nameof( _viewModel.Comments ), BindingMode.TwoWay, source: _viewModel ) );

            ValidationSummary.ControlsToValidate.Add( editor );

            return editor;
        }

        /// <summary>
        /// Gets a picker for the states available to the person and the future follow up date picker
        /// </summary>
        /// <returns>A list of IRockField containing the pickers</returns>
        private List<IRockField> GetStateFields()
        {
            var statusDropdown = new Picker
            {
                Label = "State"
            };

            statusDropdown.SetBinding( Picker.IsVisibleProperty, GetFieldVisibilityBindingFromOpportunity() );
            statusDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.States ), source: _viewModel, converter: _listItemBagItemSourcePickerConverter ) );
            // The picker works with strings, so the state goes out as its integer text; text that
            // does not parse maps to the enum's default value.
            statusDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.ConnectionState ), source: _viewModel, converter: new CustomValueConverter<ConnectionState, string>( s => ( ( int ) s ).ToString(), cs => cs.ConvertToEnumOrNull<ConnectionState>().GetValueOrDefault() ) ) );

            var futureFollowUpDatePicker = new DatePicker
            {
                Label = "Future Follow Up Date",
                IsRequired = true
            };

            var bindingCollection = GetFieldVisibilityBindingFromOpportunity();
            // The date picker needs all the usual visibility conditions and also
            // ShowFutureFollowupDatePicker.
            bindingCollection.Bindings.Add( new Binding( nameof( _viewModel.ShowFutureFollowupDatePicker ), source: _viewModel ) );

            futureFollowUpDatePicker.SetBinding( DatePicker.IsVisibleProperty, bindingCollection );
            // The binding is OneWayToSource, so the picker only writes the date into the view
            // model and never reads it back.
            futureFollowUpDatePicker.SetBinding( DatePicker.SelectedDateProperty, new Binding( nameof( _viewModel.FutureFollowupDate ), BindingMode.OneWayToSource, source: _viewModel, converter: new DateTimeOffsetToDateTimeConverter() ) );

            ValidationSummary.ControlsToValidate.Add( statusDropdown );
            ValidationSummary.ControlsToValidate.Add( futureFollowUpDatePicker );

            return new List<IRockField> { statusDropdown, futureFollowUpDatePicker };
        }

        /// <summary>
        /// Gets a picker for the statuses available to the person, allowing them to select from a list of statuses
        /// </summary>
        /// <returns>IRockField containing a picker</returns>
        private IRockField GetStatusField()
        {
            var statusDropdown = new Picker
            {
                Label = "Status"
            };

            statusDropdown.SetBinding( Picker.IsVisibleProperty, GetFieldVisibilityBindingFromOpportunity() );
            statusDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.Statuses ), source: _viewModel, converter: _listItemBagItemSourcePickerConverter ) );
            // OneWayToSource, so the view model never preselects a status; the picker only reports
            // the choice.
            statusDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedStatusId ), BindingMode.OneWayToSource, source: _viewModel ) );

            ValidationSummary.ControlsToValidate.Add( statusDropdown );

            return statusDropdown;
        }

        /// <summary>
        /// Gets a picker for the connectors available to the person, allowing them to select from a list of connectors
        /// </summary>
        /// <returns>IRockField containing a picker</returns>
        private IRockField GetConnectorField()
        {
            var connectorDropdown = new Picker
            {
                Label = "Connector"
            };

            connectorDropdown.SetBinding( Picker.IsVisibleProperty, GetFieldVisibilityBindingFromOpportunity() );
            connectorDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.DisplayedConnectors ), source: _viewModel, converter: _connectorItemsSourcePickerItemConverter ) );
            connectorDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedConnectorId ), source: _viewModel ) );

            ValidationSummary.ControlsToValidate.Add( connectorDropdown );

            return connectorDropdown;
        }

        /// <summary>
        /// Gets the placement group field
        /// </summary>
        /// <returns></returns>
        private List<IRockField> GetPlacementGroupFields()
        {
            var placementGroupDropdown = new Picker
            {
                Label = "Placement Group"
            };

            // Only show the placement group picker if there is at least one group available
            var bindingCollection = GetFieldVisibilityBindingFromOpportunity();
            // The same opportunity-based visibility applies, plus the condition that the filtered
            // group list has at least one entry.
            bindingCollection.Bindings.Add( new Binding( nameof( _viewModel.ShowPlacementGroupField ), source: _viewModel ) );

            placementGroupDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.DisplayedPlacementGroups ), source: _viewModel, converter: _placeGroupItemSourcePickerWithBlankItemConverter ) );
            placementGroupDropdown.SetBinding( Picker.IsVisibleProperty, bindingCollection );
            placementGroupDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedPlacementGroupId ), source: _viewModel ) );

            // Get group member role picker

            var groupMemberRoleDropdown = new Picker
            {
                Label = "Group Member Role"
            };

            groupMemberRoleDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.PlacementGroupMemberRoles ), source: _viewModel, converter: _rolesItemsSourcePickerItemConverter ) );
            groupMemberRoleDropdown.SetBinding( Picker.IsVisibleProperty, new Binding( nameof( _viewModel.ShowPlacementGroupRoleField ), source: _viewModel ) );
            groupMemberRoleDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedGroupMemberRoleId ), source: _viewModel ) );

            // Get group member role status picker

            var groupMemberRoleStatusDropdown = new Picker
            {
                Label = "Group Member Status"
            };

            groupMemberRoleStatusDropdown.SetBinding( Picker.ItemsSourceProperty, new Binding( nameof( _viewModel.PlacementGroupMemberRoleStatuses ), source: _viewModel, converter: _listItemBagItemSourcePickerConverter ) );
            groupMemberRoleStatusDropdown.SetBinding( Picker.IsVisibleProperty, new Binding( nameof( _viewModel.ShowPlacementGroupMemberStatusField ), source: _viewModel ) );
            groupMemberRoleStatusDropdown.SetBinding( Picker.SelectedValueProperty, new Binding( nameof( _viewModel.SelectedGroupMemberStatusValue ), source: _viewModel ) );

            return new List<IRockField> { placementGroupDropdown, groupMemberRoleDropdown, groupMemberRoleStatusDropdown };
        }

        /// <summary>
        /// Gets the button the user can use to save the connection request
        /// </summary>
        /// <param name="inCoverSheet">Whether the button will be shown inside of a cover sheet</param>
        /// <returns>A button</returns>
        private Button GetSaveButton( bool inCoverSheet )
        {
            var saveButton = new Button
            {
                Text = "Save",
                Command = new AsyncCommand( SaveRequestAsync )
            };

            // If the button is going to be displayed in a cover sheet, don't use the default "inner button" styling.
            if ( !inCoverSheet )
            {
                saveButton.AddCssClass( "btn btn-primary" );
            }

            // Only enable the save button if a person has selected a type and opportunity
            var multiBinding = new MultiBinding
            {
                Bindings =
                {
                    new Binding( nameof( _viewModel.SelectedTypeId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter ),
                    new Binding( nameof( _viewModel.SelectedOpportunityId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter ),
                },
                Converter = _allTrueMultiConverter
            };
            saveButton.SetBinding( Button.IsEnabledProperty, multiBinding );

            return saveButton;
        }

        /// <summary>
        /// Gets the button the user can use to cancel the connection request form
        /// </summary>
        /// <param name="inCoverSheet">Whether the button will be shown inside of a cover sheet</param>
        /// <returns>A button</returns>
        private View GetCancelButton( bool inCoverSheet )
        {
            var cancelButton = new Button
            {
                Text = "Cancel",
                Command = new AsyncCommand( ExecuteCancelNavigationAction )
            };

            var multiBinding = new MultiBinding
            {
                Bindings =
                {
                    new Binding( nameof( _viewModel.ShowSaveButton ), source: _viewModel ),
                    new Binding( nameof( _viewModel.IsKeyboardOpen ), source: _viewModel, converter: _inverseBooleanConverter )
                },
                Converter = _allTrueMultiConverter
            };
            // Cancel is hidden while the keyboard is open and whenever the save button is hidden.
            cancelButton.SetBinding( Button.IsVisibleProperty, multiBinding );

            // If the button is going to be displayed in a cover sheet, don't use the default "inner button" styling.
            if ( !inCoverSheet )
            {
                cancelButton.AddCssClass( "btn btn-link" );
            }

            return cancelButton;
        }

        /// <summary>
        /// Gets a bindingCollection that will be used to determine visibility of most fields
        /// </summary>
        /// <returns>Binding collection that can be added to</returns>
        private MultiBinding GetFieldVisibilityBindingFromOpportunity()
        {
            // A field is shown only when opportunities exist and both a type and an opportunity
            // are chosen, so most fields hide until an opportunity is picked.
            var bindingCollection = new MultiBinding
            {
                Bindings =
                {
                    new Binding( nameof( _viewModel.HasOpportunities ), source: _viewModel ),
                    new Binding( nameof( _viewModel.SelectedTypeId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter ),
                    new Binding( nameof( _viewModel.SelectedOpportunityId ), source: _viewModel, converter: _stringIsNotNullOrWhiteSpaceConverter )
                },
                Converter = _allTrueMultiConverter
            };

            return bindingCollection;
        }

        /// <summary>
        /// Gets the attribute values based on all the fields that were configured for this view
        /// </summary>
        /// <returns>Dictionary of key value pairs of attributes</returns>
        private Dictionary<string, string> GetAttributeValues()
        {
            var attributes = new Dictionary<string, string>();

            // An empty dictionary gives null, not an empty map, for the request's AttributeValues.
            if ( _attributeFields == null || !_attributeFields.Any() )
            {
                return null;
            }

            // Get each attribute field, get the field that corresponds to it in the field container.
            // If it's not null, we got the field that is being displayed on screen, so we can get its value.
            foreach ( var attr in _attributeFields )
            {
                // Fields that have left the container, for example after ResetViewState, are
                // skipped so stale values are not sent.
                var field = _fieldContainer.Fields.Where( f => f == attr.Value ).FirstOrDefault();
                if ( field != null )
                {
                    var fieldType = FieldType.GetFieldType( attr.Key.FieldTypeGuid );
                    var value = fieldType.GetEditValue( attr.Value, attr.Key.ConfigurationValues );

                    // Keys are the attributes' keys; a repeated key keeps the last value read.
                    attributes.AddOrReplace( attr.Key.Key, value );
                }
            }

            return attributes;
        }

        /// <summary>
        /// Processes the navigation action after completing the connection request.
        /// </summary>
        /// <param name="connectionRequestId">The id of the connection request</param>
        private async Task ExecuteSaveNavigationAction( string connectionRequestId )
        {
            var navigationAction = ViewModel.ConfigurationValues.PostSaveAction;

            if ( navigationAction == null )
            {
                return;
            }

            // The new request's ID is passed to the next page as ConnectionRequestId.
            var urlQuery = new Dictionary<string, string>
            {
                ["ConnectionRequestId"] = connectionRequestId
            };

            await AppState.Current.PerformNavigationAction( this.GetXamPage(), navigationAction, urlQuery );
        }

        /// <summary>
        /// Handles the navigation to the previous page
        /// </summary>
        /// <returns></returns>
        private async Task ExecuteCancelNavigationAction()
        {
            var navigationAction = ViewModel.ConfigurationValues.PostCancelAction;

            if ( navigationAction == null )
            {
                return;
            }

            await AppState.Current.PerformNavigationAction( this.GetXamPage(), navigationAction );
        }

        /// <summary>
        /// Handles the cascade of events that should occur when the type or
        /// opportunity changes.
        /// </summary>
        private void ResetViewState()
        {
            // Assigning new lists re-announces the dependent properties, so the pickers clear at
            // once.
            _viewModel.Statuses = new List<ListItemBagBindable>();
            _viewModel.Connectors = new List<ConnectorBagBindable>();
            _viewModel.Attributes = new List<ClientEditableAttributeValueViewModel>();
            _viewModel.PlacementGroups = new List<PlacementGroupBagBindable>();

            // Field removal runs on the dispatcher because it changes the visual container; it
            // happens after this method returns, not right away.
            Dispatcher.Dispatch( () =>
            {
                // Remove the previously added attribute fields from the rock container.
                RemoveOldAttributeFields();

                // Clear the validation summary after resetting.
                ValidationSummary.ClearDisplayedErrors();
            } );
        }

        /// <summary>
        /// Gets a list of PickerItems from a list of ListItemBagBindables
        /// </summary>
        /// <param name="bags">The bags being converted</param>
        /// <param name="includeBlankItem">Whether or not to include a blank item at the start of the list.</param>
        /// <returns>A list of PickerItems</returns>
        private static List<PickerItem> GetPickerItemsFromListBags( IList<ListItemBagBindable> bags, bool includeBlankItem = false )
        {
            if ( bags == null )
            {
                return new List<PickerItem>();
            }

            // A null Text or Value on a bag is copied as it is.
            var items = bags.Select( item => new PickerItem { Text = item.Text, Value = item.Value } ).ToList();

            if ( includeBlankItem )
            {
                // The blank entry goes first so that index 0 means "nothing chosen".
                items.Insert( 0, new PickerItem() );
            }

            return items;
        }

        /// <summary>
        /// Removes all attribute fields from the rock field container
        /// placed in the AttributeFields dictionary.
        /// </summary>
        private void RemoveOldAttributeFields()
        {
            foreach ( var attr in _attributeFields )
            {
                var attrField = _fieldContainer.Fields.Where( f => f == attr.Value ).FirstOrDefault();
                // Each field is also removed from validation, so a stale required attribute no
                // longer blocks the save.
                _fieldContainer.Fields.Remove( attrField );

                // Remove the attr field from validation too
                if ( ValidationSummary.ControlsToValidate.Contains( attr.Value ) )
                {
                    ValidationSummary.ControlsToValidate.Remove( attr.Value );
                }
            }

            // The map is cleared after the loop, so it always matches the fields in the container.
            _attributeFields.Clear();
        }

        /// <summary>
        /// Determines if the save button or cancel button should be shown inside the block or in the cover sheet.
        /// </summary>
        /// <returns>True of the buttons should be displayed inside the block, otherwise false.</returns>
        private bool ShowSaveButton()
        {
            // This is true only when a NavigationPage ancestor exists and its stack has more than
            // one page; with no such ancestor it is false.
            var isInNavigationStack = this.ClosestAncestor<NavigationPage>()?.Navigation.NavigationStack.Count > 1;

            if ( this.IsInCoverSheet() )
            {
                // In a cover sheet, the in-block buttons show only when the sheet holds a pushed
                // page; on its first page they are hidden.
                return isInNavigationStack;
            }

            return true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called after the block has been attached to the visual tree.
        /// </summary>
        public void OnAttachedToWindow()
        {
            // We need to account for the possibility that the user may add
            // more routes to the navigation stack while the block is being used.
            _viewModel.ShowSaveButton = ShowSaveButton();
        }

        /// <summary>
        /// Called after the block has been detached from the visual tree.
        /// </summary>
        public void OnDetachedFromWindow()
        {

        }

        /// <summary>
        /// When using a cover sheet, this method will return the view that is to be
        /// displayed as the primary action button.
        /// </summary>
        /// <returns>
        /// A view to be used as the primary action or <c>null</c> if no action is to be performed.
        /// </returns>
        public Microsoft.Maui.Controls.Button GetPrimaryActionButton()
        {
            // The visibility is recomputed when the cover sheet asks for its button, since the
            // navigation stack may have changed since attach.
            _viewModel.ShowSaveButton = ShowSaveButton();

            return GetSaveButton( true );
        }

        /// <summary>
        /// When using a cover sheet, this method will return the view that is to be
        /// displayed as the secondary action button.
        /// </summary>
        /// <returns>
        /// A view to be used as the secondary action or <c>null</c> if no action is to be performed.
        /// </returns>
        public Microsoft.Maui.Controls.Button GetSecondaryActionButton()
        {
            return null;
        }

        /// <summary>
        /// Called after the cover sheet has been dismissed.
        /// </summary>
        public void OnCoverSheetDismissed()
        {

        }

        /// <summary>
        /// Event handler for the KeyboardWillHide event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Keyboard Event Arguments</param>
        private void KeyboardEffect_KeyboardWillHide( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            _viewModel.IsKeyboardOpen = false;

            // A zero start height means there was no keyboard space to give back, so no animation
            // runs.
            if ( e.StartHeight == 0 )
            {
                return;
            }

            // Abort animation, if any.
            this.AbortAnimation( "KeyboardMarginAnimation" );

            // Pull margin to original bottom position when keyboard is hidden
            var animation = new Microsoft.Maui.Controls.Animation( v => Content.Margin = new Thickness( 0, 0, 0, v ), Content.Margin.Bottom, 0, Microsoft.Maui.Easing.CubicOut );
            // 16 ms per frame, for the keyboard's own duration converted from seconds to
            // milliseconds.
            animation.Commit( this, "KeyboardMarginAnimation", 16, ( uint ) ( e.AnimationDuration * 1000 ), null, null, null );
        }

        /// <summary>
        /// Event handler for the KeyboardWillShow event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Keyboard Event Arguments</param>
        private void KeyboardEffect_KeyboardWillShow( object sender, OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            _viewModel.IsKeyboardOpen = true;

            if ( e.EndHeight == 0 )
            {
                return;
            }

            // Get the parent element that is a page.
            Element parent = Content;
            Page parentPage = null;
            Page rockShellPage = null;

            // The loop looks for the page whose parent is the shell, so the shell's extra height
            // (the tab bar) can be subtracted.
            while ( parent != null )
            {
                if ( parent is Page page && page.Parent is IRockShell )
                {
                    rockShellPage = page;
                    parentPage = ( Page ) parent.Parent;
                    break;
                }

                parent = parent.Parent;
            }

            // Adjust the end keyboard height by the tab navigation bar height.
            double tabOffset = ( parentPage != null && rockShellPage != null )
                ? ( parentPage.Height - rockShellPage.Height )
                : 0;

            // For example, a 300-unit keyboard with a 50-unit tab bar and 10 units of bottom
            // padding gives a 240-unit margin, since the tab bar and padding already cover part of
            // the keyboard.
            var endHeight = e.EndHeight - tabOffset - Padding.Bottom;

            this.AbortAnimation( "KeyboardMarginAnimation" );

            var animation = new Microsoft.Maui.Controls.Animation( v => Content.Margin = new Thickness( 0, 0, 0, v ), Content.Margin.Bottom, endHeight, Microsoft.Maui.Easing.CubicOut );
            animation.Commit( this, "KeyboardMarginAnimation", 16, ( uint ) ( e.AnimationDuration * 1000 ), null, null, null );
        }

        /// <summary>
        /// Handles the navigation when a type is selected and prepares the view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionTypeField_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( !( sender is Picker picker ) )
            {
                return;
            }

            // The view is reset before the empty check, so clearing the type also clears dependent
            // data.
            ResetViewState();

            if ( _viewModel.SelectedTypeId.IsNullOrWhiteSpace() )
            {
                return;
            }

            // The fetch runs later on the main thread, because this handler cannot await.
            MainThread.BeginInvokeOnMainThread( async () =>
            {
                await GetConnectionOpportunitiesAsync();
            } );
        }

        /// <summary>
        /// Handles the navigation when the opportunity is selected and prepares the view.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConnectionOpportunityField_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( !( sender is Picker picker ) )
            {
                return;
            }

            // Old attribute fields are removed on the dispatcher, and this continuation also runs
            // on the main thread afterwards, so new fields are added only after the old ones are
            // gone.
            ResetViewState();

            if ( _viewModel.SelectedOpportunityId.IsNullOrWhiteSpace() )
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread( async () =>
            {
                await GetConnectionRequestDataAsync();

                // New attribute fields are appended to the end of the container, after the
                // placement group pickers.
                if ( _viewModel.Attributes.Any() )
                {
                    GetAttributeFields().ForEach( _fieldContainer.Fields.Add );
                }
            } );
        }

        #endregion

        /// <summary>
        /// This is the binding context for the opportunity pre-select template: the block's own
        /// context plus a command that opens the form for a chosen opportunity.
        /// </summary>
        public class OpportunitiesTemplateViewModel : BindableObjectWrapper
        {
            public OpportunitiesTemplateViewModel( object baseObject ) : base( baseObject )
            {

            }

            /// <summary>
            /// The command takes the chosen opportunity's ID as its parameter.
            /// </summary>
            public ICommand ShowFieldsForOpportunity { get; set; }
        }
    }
}
