/*
 * Builds the editing form for a connection request. The form has the basic details (connector,
 * comments, campus, state, status and follow-up date), then the request's attributes, then the
 * placement group, role and status pickers, and finally a container for group member attributes.
 * The campus selection narrows the connector and placement group lists. The selected group
 * supplies the roles, and the selected role supplies the statuses. Group member attributes are
 * fetched through a caller-supplied callback that is keyed by two guids. Those fetches are started
 * without being awaited, and a one-slot semaphore makes them run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.FieldTypes;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.ViewModels.Connection;

namespace IxroVo.Blocks.Connection
{
    using Cms = IxroVo.Cms;

    /// <summary>
    /// Block for showing connection request details.
    /// </summary>
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, ConnectionRequestDetailViewModel>
    {
        #region Classes

        /// <summary>
        /// EditRequestView is the Maui view that allows editing the details of a
        /// connection request.
        /// </summary>
        partial class EditRequestView : StackLayout
        {
            #region Fields

            /// <summary>
            /// The member attribute fields as defined by the server, this also keeps track
            /// of the attribute keys that are associated with each field.
            /// </summary>
            private Dictionary<ClientEditableAttributeValueViewModel, IRockField> _memberAttributeFields = new Dictionary<ClientEditableAttributeValueViewModel, IRockField>();

            /// <summary>
            /// The member attribute values that are cached by the block. This prevents
            /// additional server requests any time the user switches back and forth to
            /// a selected group.
            /// </summary>
            private readonly Dictionary<string, List<KeyValuePair<ClientEditableAttributeValueViewModel, string>>> _cachedMemberAttributes = new Dictionary<string, List<KeyValuePair<ClientEditableAttributeValueViewModel, string>>>();

            /// <summary>
            /// Prevents re-entrancy on the UpdateGroupMemberAttributes function.
            /// </summary>
            private readonly SemaphoreSlim _updateGroupMemberAttributesSemaphore = new SemaphoreSlim( 1 );

            #endregion

            #region Constructor

            /// <summary>
            /// Creates an EditRequestView that allows editing the details of a
            /// connection request.
            /// </summary>
            /// <param name="editViewModel">The view model that defines the details of the view.</param>
            /// <param name="getMemberAttributesCallback">A callback function that will be called when we need to get the attributes for the definition of a group member.</param>
            public EditRequestView( RequestEditViewModel editViewModel, Func<Guid, Guid, Task<List<KeyValuePair<ClientEditableAttributeValueViewModel, string>>>> getMemberAttributesCallback )
            {
                // These sources must be stored before SetupContent runs, because the Update
                // methods it calls filter them to build the picker items.
                _connectorSource = editViewModel.Connectors;
                _placementGroupSource = editViewModel.PlacementGroups;
                _getMemberAttributesCallback = getMemberAttributesCallback;

                SetupContent( editViewModel );
            }

            #endregion

            #region Methods

            /// <summary>
            /// Sets up the content of the view based on the view model.
            /// </summary>
            /// <param name="editViewModel">The view model.</param>
            private void SetupContent( RequestEditViewModel editViewModel )
            {
                // The basic details view has to be built first, because it creates _campusView,
                // _stateView and _connectorView, which the later steps of this method read or
                // subscribe to.
                this.AddCssClass( "spacing-24" );

                // Store the original group selection.
                _originalPlacementGroupGuid = editViewModel.PlacementGroupGuid;

                // Setup the main container.
                Children.Add( GetBasicDetailsView( editViewModel ) );

                // GetAttributesView returns null when the request has no attributes, so in that
                // case no attribute section is added at all.
                var attributesView = GetAttributesView( editViewModel );
                if ( attributesView != null )
                {
                    Children.Add( attributesView );
                }

                _placementGroupView = new Cms.Picker
                {
                    Label = "Placement Group"
                };

                // The handler is attached before the picker has any items, so the Update calls and
                // the SetSelection call at the end of this method can raise it while the form is
                // still being built.
                _placementGroupView.SelectedIndexChanged += PlacementGroupView_SelectedIndexChanged;

                _placementGroupRoleView = new Cms.Picker
                {
                    Label = "Group Member Role"
                };

                // As with the group picker, this handler is attached before the role items exist,
                // so filling and selecting roles during setup can raise it.
                _placementGroupRoleView.SelectedIndexChanged += PlacementGroupRoleView_SelectedIndexChanged;

                _placementGroupStatusView = new Cms.Picker
                {
                    Label = "Group Member Status"
                };

                Children.Add( new Cms.FieldContainer
                {
                    FieldLayout = IxroVo.UI.FieldLayout.Individual,
                    Fields =
                    {
                        _placementGroupView,
                        _placementGroupRoleView,
                        _placementGroupStatusView
                    }
                } );

                // This starts as an empty ContentView placeholder and is kept in a field so the
                // group member attribute fields can be placed in it later.
                _placementGroupMemberAttributesContainerView = new ContentView();

                Children.Add( _placementGroupMemberAttributesContainerView );

                // Hook into changes.
                _campusView.SelectedIndexChanged += CampusView_SelectedIndexChanged;
                // The subscriptions to the campus and state pickers only work here because
                // GetBasicDetailsView created those views earlier in this method.
                _stateView.PropertyChanged += StateView_PropertyChanged;

                // The order of these three calls matters. Groups must be filled first, roles read
                // the selected group, and statuses read the selected role from the picker that was
                // just refilled.
                UpdateAvailablePlacementGroups();
                // Besides filling the roles, this also starts the asynchronous group member
                // attribute update.
                UpdateAvailablePlacementGroupRoles();
                UpdateAvailablePlacementGroupStatuses();

                // The original group is selected only after the item source has been filled, so
                // that its guid has an item to match.
                _placementGroupView.SetSelection( editViewModel.PlacementGroupGuid );
            }

            /// <summary>
            /// Gets the basic details section.
            /// </summary>
            /// <param name="editViewModel">The view model containing the initial values.</param>
            /// <returns></returns>
            Microsoft.Maui.Controls.View GetBasicDetailsView( RequestEditViewModel editViewModel )
            {
                // The connector picker gets no items here. UpdateAvailableConnectors fills it near
                // the end of this method, once the campus picker exists to filter by.
                _connectorView = new Cms.Picker
                {
                    Label = "Connector"
                };

                _commentsView = new Cms.TextEditor
                {
                    Label = "Comments",
                    Text = editViewModel.Comments,
                    HeightRequest = 120
                };

                _campusView = new Cms.Picker
                {
                    Label = "Campus",
                    SelectedValue = editViewModel.CampusGuid?.ToString()
                };

                // The blank first item lets the user leave the campus empty, and a filter only
                // applies when a campus is chosen.
                _campusView.Items.Add( new PickerItem() );

                foreach ( var campus in editViewModel.Campuses )
                {
                    _campusView.Items.Add( new PickerItem { Value = campus.Value, Text = campus.Text } );
                }

                // Each option uses the same display string from ConvertToString( true ) as both
                // its value and its name. SelectedValue must be produced the same way so that it
                // matches one of them.
                _stateView = new Cms.RadioButtonList
                {
                    Label = "State",
                    IsRequired = true,
                    Orientation = RadioButtonList.LayoutDirection.Vertical,
                    Options = new List<Parameter>
                    {
                        new Cms.Parameter { Value = ConnectionState.Active.ConvertToString( true ), Name = ConnectionState.Active.ConvertToString( true ) },
                        new Cms.Parameter { Value = ConnectionState.Inactive.ConvertToString( true ), Name = ConnectionState.Inactive.ConvertToString( true ) },
                        new Cms.Parameter { Value = ConnectionState.FutureFollowUp.ConvertToString( true ), Name = ConnectionState.FutureFollowUp.ConvertToString( true ) },
                        new Cms.Parameter { Value = ConnectionState.Connected.ConvertToString( true ), Name = ConnectionState.Connected.ConvertToString( true ) }
                    },
                    SelectedValue = editViewModel.State.ConvertToString( true )
                };

                // Status options come straight from the view model's list, and the initial
                // selection is the status guid in string form.
                _statusView = new Cms.RadioButtonList
                {
                    Label = "Status",
                    IsRequired = true,
                    Orientation = RadioButtonList.LayoutDirection.Vertical,
                    Options = editViewModel.Statuses.Select( s => new Cms.Parameter { Value = s.Value, Name = s.Text } ).ToList(),
                    SelectedValue = editViewModel.StatusGuid.ToString()
                };

                var topSection = new StackLayout
                {
                    Spacing = 0
                };

                topSection.Children.Add( new Cms.FieldContainer
                {
                    FieldLayout = IxroVo.UI.FieldLayout.Individual,
                    Fields =
                    {
                        _connectorView,
                        _commentsView,
                        _campusView
                    }
                } );

                // The state list goes in column 0 and the status list in column 1 of row 0, so the
                // two lists appear side by side.
                var topGrid = new TableGrid().AddCssClass( "mt-24" );

                topGrid.Children.Add( new Cms.FieldContainer
                {
                    FieldLayout = IxroVo.UI.FieldLayout.Individual,
                    Fields =
                    {
                        _stateView
                    }
                }, 0, 0 );

                topGrid.Children.Add( new Cms.FieldContainer
                {
                    FieldLayout = IxroVo.UI.FieldLayout.Individual,
                    Fields =
                    {
                        _statusView
                    }
                }, 1, 0 );

                topSection.Children.Add( topGrid );


                // The follow-up date starts visible only when the request is already in the
                // FutureFollowUp state.
                _futureFollowUpDateView = new Cms.DatePicker
                {
                    Label = "Follow Up Date",
                    IsRequired = true,
                    IsVisible = editViewModel.State == ConnectionState.FutureFollowUp
                };

                topSection.Children.Add( new Cms.FieldContainer
                {
                    Fields =
                    {
                        _futureFollowUpDateView
                    }
                } );

                // This must run after _campusView is created, because it reads the campus
                // selection to filter the connectors.
                UpdateAvailableConnectors();

                // The saved connector is selected only after the items exist, so its guid can be
                // matched.
                _connectorView.SetSelection( editViewModel.ConnectorGuid );

                return topSection;
            }

            /// <summary>
            /// Gets the attributes view.
            /// </summary>
            /// <param name="editViewModel">The view model containing the view details.</param>
            /// <returns></returns>
            Microsoft.Maui.Controls.View GetAttributesView( RequestEditViewModel editViewModel )
            {
                // The dictionary is replaced before the empty check, so even when there are no
                // attributes, fields from an earlier call do not remain.
                _attributeFields = new Dictionary<ClientEditableAttributeValueViewModel, IRockField>();

                if ( editViewModel.Attributes == null || !editViewModel.Attributes.Any() )
                {
                    return null;
                }

                var fieldContainerView = new Cms.FieldContainer
                {
                    FieldLayout = IxroVo.UI.FieldLayout.Individual
                };

                foreach ( var attribute in editViewModel.Attributes )
                {
                    var field = FieldType.GetFieldType( attribute.FieldTypeGuid );
                    // When AttributeValues is present it takes priority, and a key missing from it
                    // gives an empty string. For example, if AttributeValues holds only key "A",
                    // an attribute with key "B" gets "" even if attribute.Value is set. Only when
                    // AttributeValues is null is attribute.Value used.
                    var value = editViewModel.AttributeValues != null
                        ? editViewModel.AttributeValues.GetValueOrDefault( attribute.Key, "" )
                        : attribute.Value;

                    // An attribute whose field type is not known, or whose type gives no edit
                    // view, is skipped without notice. It is left out of both the container and
                    // _attributeFields.
                    if ( field != null )
                    {
                        var rockField = field.GetEditView( attribute.ConfigurationValues );
                        if ( rockField != null )
                        {
                            rockField.Label = attribute.Name;
                            rockField.IsRequired = attribute.IsRequired;

                            // The value is written with the same configuration values that were
                            // used to create the edit view.
                            field.SetEditValue( rockField, attribute.ConfigurationValues, value );

                            fieldContainerView.Fields.Add( rockField );
                            // Dictionary.Add throws if the same attribute instance appears twice
                            // in the list.
                            _attributeFields.Add( attribute, rockField );
                        }
                    }
                }

                return fieldContainerView;
            }

            /// <summary>
            /// Updates the available item sources for the connector picker based on
            /// the selected campus (if any).
            /// </summary>
            private void UpdateAvailableConnectors()
            {
                // The current selection is captured before ItemsSource is replaced, so it can be
                // applied again to the new items.
                var selectedConnectorGuid = _connectorView.SelectedValue;
                var filteredCampusGuid = _campusView.SelectedValueAsGuid;

                // A connector is kept when no campus is chosen, when the connector has no campus,
                // or when its campus matches. For example, with campus X selected, a connector at
                // campus Y is dropped and one with no campus is kept. Grouping by guid keeps only
                // the first entry for each connector, and the list is then sorted by last name and
                // then first name.
                var connectors = _connectorSource
                    .Where( c => !filteredCampusGuid.HasValue || !c.CampusGuid.HasValue || c.CampusGuid == filteredCampusGuid )
                    .GroupBy( c => c.Guid )
                    .Select( g => g.First() )
                    .OrderBy( c => c.LastName )
                    .ThenBy( c => c.FirstName )
                    .Select( c => new PickerItem
                    {
                        Value = c.Guid.ToString(),
                        Text = $"{c.FirstName} {c.LastName}"
                    } )
                    .ToList();

                // The blank item at index 0 allows "no connector" to be chosen.
                connectors.Insert( 0, new PickerItem() );

                _connectorView.ItemsSource = connectors;
                _connectorView.SetSelection( selectedConnectorGuid );
            }

            /// <summary>
            /// Updates the available item sources for the placement group picker based on
            /// the selected campus (if any).
            /// </summary>
            private void UpdateAvailablePlacementGroups()
            {
                var selectedGroupGuid = _placementGroupView.SelectedValue;
                // When there is no original group, Guid.Empty is used in its place for the
                // comparison below.
                var originalGroupGuid = _originalPlacementGroupGuid ?? Guid.Empty;
                var filteredCampusGuid = _campusView.SelectedValueAsGuid;

                var groups = _placementGroupSource
                    .Where( g =>
                    {
                        // A group at a different campus is hidden unless it is the group the
                        // request was originally placed in. For example, with campus X selected, a
                        // group at campus Y is shown only if its guid equals the original one, so
                        // an existing placement can still be seen. Groups with no campus, or with
                        // no campus filter active, always pass.
                        if ( filteredCampusGuid.HasValue && g.CampusGuid.HasValue && g.CampusGuid != filteredCampusGuid )
                        {
                            return g.Guid == originalGroupGuid;
                        }
                        else
                        {
                            return true;
                        }
                    } )
                    .GroupBy( g => g.Guid )
                    .Select( g => g.First() )
                    .OrderBy( g => g.Name )
                    .Select( g => new PickerItem
                    {
                        Value = g.Guid.ToString(),
                        Text = g.Name
                    } )
                    .ToList();

                // When no group passes the filter, the picker is hidden and the method returns
                // before ItemsSource is replaced.
                if ( !groups.Any() )
                {
                    _placementGroupView.IsVisible = false;
                    return;
                }

                _placementGroupView.IsVisible = true;
                // The blank first item is added only when real groups exist. It allows "no
                // placement group" to be chosen.
                groups.Insert( 0, new PickerItem() );

                _placementGroupView.ItemsSource = groups;
                _placementGroupView.SetSelection( selectedGroupGuid );
            }

            /// <summary>
            /// Updates the available item sources for the placement group role picker based on
            /// the selected placement group (if any).
            /// </summary>
            private void UpdateAvailablePlacementGroupRoles()
            {
                // A blank selection or a guid that is not in the source gives a null group, which
                // leads to an empty role list below.
                var group = _placementGroupSource.SingleOrDefault( g => g.Guid == _placementGroupView.SelectedValueAsGuid );
                var selectedRoleGuid = _placementGroupRoleView.SelectedValue;
                // With a null group, the null-conditional stops the chain and roles becomes null.
                var roles = group
                    ?.Roles
                    .Select( r => new PickerItem
                    {
                        Value = r.Guid.ToString(),
                        Text = r.Name
                    } )
                    .ToList();

                // No blank item is added here, unlike for groups and connectors.
                _placementGroupRoleView.ItemsSource = roles ?? new List<PickerItem>();

                _placementGroupRoleView.SetSelection( selectedRoleGuid );

                // The picker shows only when there is more than one role. For example, a group
                // with a single role gives Count 1, so the picker stays hidden.
                _placementGroupRoleView.IsVisible = ( _placementGroupRoleView.Items?.Count ?? 0 ) > 1;

                // The returned task is discarded, so setup and selection changes do not wait for
                // the attribute update. The semaphore in BeginUpdateGroupMemberAttributesAsync
                // orders any overlapping calls.
                _ = BeginUpdateGroupMemberAttributesAsync();
            }

            /// <summary>
            /// Updates the available item sources for the placement group status picker based on
            /// the selected placement group (if any).
            /// </summary>
            private void UpdateAvailablePlacementGroupStatuses()
            {
                var group = _placementGroupSource.SingleOrDefault( g => g.Guid == _placementGroupView.SelectedValueAsGuid );
                // The role is looked up inside the selected group, using the role picker's current
                // value. A null group or an unmatched role gives no statuses.
                var role = group?.Roles.SingleOrDefault( r => r.Guid == _placementGroupRoleView.SelectedValueAsGuid );
                var selectedPlacementStatus = _placementGroupStatusView.SelectedValue;
                var statuses = role
                    ?.Statuses
                    .Select( s => new PickerItem
                    {
                        Value = s.ConvertToInt().ToString(),
                        Text = s.ConvertToString( true )
                    } )
                    .ToList();

                _placementGroupStatusView.ItemsSource = statuses ?? new List<PickerItem>();

                _placementGroupStatusView.SetSelection( selectedPlacementStatus );

                // As with roles, the picker is visible only when it has more than one status.
                _placementGroupStatusView.IsVisible = ( _placementGroupStatusView.Items?.Count ?? 0 ) > 1;
            }

            /// <summary>
            /// Updates the group member attributes.
            /// </summary>
            private async Task BeginUpdateGroupMemberAttributesAsync()
            {
                // The semaphore has one slot, so a second call waits here until the first update
                // finishes. Calls run one after another rather than being dropped.
                await _updateGroupMemberAttributesSemaphore.WaitAsync();

                try
                {
                    await UpdateGroupMemberAttributesAsync();
                }
                finally
                {
                    // The release happens in finally so that a failed update does not leave the
                    // semaphore held, which would block every later update.
                    _updateGroupMemberAttributesSemaphore.Release();
                }
            }

            #endregion
        }

        #endregion
    }
}
