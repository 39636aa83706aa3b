using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.UI.Views;

namespace IxroVo.Blocks.Connection
{
    /// <summary>
    /// Displays the details of the selected connection request.
    /// </summary>
    public partial class ConnectionRequestDetail : BlockBase<Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail.Configuration, IxroVo.ViewModels.Connection.ConnectionRequestDetailViewModel>
    {
        #region Edit View

        /// <summary>
        /// The view for editing a connection request request.
        /// </summary>
        partial class EditRequestView : StackLayout
        {
            /// <summary>
            /// Called when the selected placement group role changes.
            /// </summary>
            /// <param name="sender">The object that caused the event.</param>
            /// <param name="e">The event arguments.</param>
            private void PlacementGroupRoleView_SelectedIndexChanged( object sender, EventArgs e )
            {
                UpdateAvailablePlacementGroupStatuses();
                OnValidationFieldsChanged();
                // Started without awaiting so the handler returns at once. The member fields
                // appear later, when the fetch (if any) completes.
                BeginUpdateGroupMemberAttributesAsync();
            }

            /// <summary>
            /// Updates the member attributes for the selected placement group and role.
            /// </summary>
            private async Task UpdateGroupMemberAttributesAsync()
            {
                var groupGuid = _placementGroupView.SelectedValueAsGuid;
                var roleGuid = _placementGroupRoleView.SelectedValueAsGuid;

                // Check if we have both a group and role selected.
                if ( !groupGuid.HasValue || !roleGuid.HasValue )
                {
                    // Clearing the field map here empties the member values that GetValues and
                    // GetFieldsToValidate read. Otherwise fields from the previous group or role
                    // would still be saved or validated.
                    _memberAttributeFields = new Dictionary<Rock.Common.Mobile.ViewModel.ClientEditableAttributeValueViewModel, IRockField>();
                    _placementGroupMemberAttributesContainerView.Content = new ContentView();
                    OnValidationFieldsChanged();
                    return;
                }

                // Create a cache key.
                var cacheKey = $"{groupGuid}|{roleGuid}";

                // Check if we have cached attributes or need to fetch.
                if ( !_cachedMemberAttributes.TryGetValue( cacheKey, out var memberAttributes ) )
                {
                    // Fetch the member attributes for this group/role.
                    memberAttributes = await _getMemberAttributesCallback?.Invoke( groupGuid.Value, roleGuid.Value )
                        ?? new List<KeyValuePair<Rock.Common.Mobile.ViewModel.ClientEditableAttributeValueViewModel, string>>();

                    // Cache the result (even if empty).
                    _cachedMemberAttributes.Add( cacheKey, memberAttributes );
                }

                // Preserve existing values.
                var existingValues = GetMemberAttributeValues();

                // Values were read from the old fields just above, before this map is replaced.
                // Reading them after would always give an empty set and lose what the user typed.
                _memberAttributeFields = new Dictionary<Rock.Common.Mobile.ViewModel.ClientEditableAttributeValueViewModel, IRockField>();

                // If no attributes, show empty content.
                if ( !memberAttributes.Any() )
                {
                    // The map stays empty here, so no member attribute values are collected for a
                    // group and role that have none.
                    _placementGroupMemberAttributesContainerView.Content = new ContentView();
                    OnValidationFieldsChanged();
                    return;
                }

                // Build the attribute fields.
                var container = new FieldContainer
                {
                    FieldLayout = FieldLayout.Individual
                }.AddCssClass( "member-attributes" );

                // The order of the fields follows the order of the list as it was fetched or
                // cached.
                foreach ( var kvp in memberAttributes )
                {
                    var attribute = kvp.Key;
                    var value = kvp.Value;

                    var fieldType = IxroVo.FieldTypes.FieldType.GetFieldType( attribute.FieldTypeGuid );
                    if ( fieldType == null )
                    {
                        // An attribute with an unknown field type gets no field and no map entry.
                        // Its value is never collected or validated.
                        continue;
                    }

                    var field = fieldType.GetEditView( attribute.ConfigurationValues );
                    if ( field == null )
                    {
                        // The same applies when the field type cannot build an edit view.
                        continue;
                    }

                    // It is a Rock control, so we must label and validate it.
                    field.Label = attribute.Name;
                    field.IsRequired = attribute.IsRequired;

                    // Set the value, preserving existing values if available.
                    if ( existingValues.ContainsKey( attribute.Key ) )
                    {
                        // Values are matched by attribute key, not by attribute object. A value
                        // entered for key "X" under one role carries over to key "X" under
                        // another, and it wins over the default sent for the new role.
                        fieldType.SetEditValue( field, attribute.ConfigurationValues, existingValues[attribute.Key] );
                    }
                    else
                    {
                        fieldType.SetEditValue( field, attribute.ConfigurationValues, value );
                    }

                    container.Fields.Add( field );
                    // The map is keyed by the attribute view model instance. Two entries with the
                    // same Key but different instances would both be added, and the later one wins
                    // in GetMemberAttributeValues.
                    _memberAttributeFields.Add( attribute, field );
                }

                _placementGroupMemberAttributesContainerView.Content = container;
                OnValidationFieldsChanged();
            }

            /// <summary>
            /// Gets the attribute values.
            /// </summary>
            private Dictionary<string, string> GetAttributeValues()
            {
                var values = new Dictionary<string, string>();

                // With no attribute fields built, an empty dictionary is returned rather than
                // null, so callers can always enumerate the result.
                if ( _attributeFields == null )
                {
                    return values;
                }

                foreach ( var kvp in _attributeFields )
                {
                    var fieldType = IxroVo.FieldTypes.FieldType.GetFieldType( kvp.Key.FieldTypeGuid );
                    var value = fieldType.GetEditValue( kvp.Value, kvp.Key.ConfigurationValues );
                    // AddOrReplace lets a later entry with the same key overwrite an earlier one
                    // instead of throwing.
                    values.AddOrReplace( kvp.Key.Key, value );
                }

                return values;
            }
            /// <summary>
            /// Gets the member attribute values.
            /// </summary>
            private Dictionary<string, string> GetMemberAttributeValues()
            {
                var values = new Dictionary<string, string>();

                if ( _memberAttributeFields == null )
                {
                    return values;
                }

                foreach ( var kvp in _memberAttributeFields )
                {
                    var fieldType = IxroVo.FieldTypes.FieldType.GetFieldType( kvp.Key.FieldTypeGuid );
                    var value = fieldType.GetEditValue( kvp.Value, kvp.Key.ConfigurationValues );
                    values.AddOrReplace( kvp.Key.Key, value );
                }

                return values;
            }

            /// <summary>
            /// Gets the fields that can potentially have validation errors.
            /// </summary>
            /// <returns>A list of field controls that can have validation errors.</returns>
            public IEnumerable<IRockField> GetFieldsToValidate()
            {
                var fieldsToValidate = new List<IRockField>()
                {
                    _connectorView,
                    _commentsView,
                    _campusView,
                    _stateView,
                    _statusView,
                    _placementGroupView
                };

                // An unparsable or empty state counts as Active, so the follow-up date is only
                // required when FutureFollowUp is actually selected.
                if ( _stateView.SelectedValue.ConvertToEnum<ConnectionState>( ConnectionState.Active ) == ConnectionState.FutureFollowUp )
                {
                    fieldsToValidate.Add( _futureFollowUpDateView );
                }

                var groupGuid = _placementGroupView.SelectedValueAsGuid;
                if ( groupGuid.HasValue )
                {
                    // Role and status are only checked when a group is chosen. With no group they
                    // are ignored, matching GetValues, which sends null for both.
                    fieldsToValidate.Add( _placementGroupRoleView );
                    fieldsToValidate.Add( _placementGroupStatusView );
                }

                foreach ( var kvp in _attributeFields )
                {
                    fieldsToValidate.Add( kvp.Value );
                }

                foreach ( var kvp in _memberAttributeFields )
                {
                    fieldsToValidate.Add( kvp.Value );
                }

                return fieldsToValidate;
            }

            /// <summary>
            /// Sets the values on the display.
            /// </summary>
            /// <param name="values">The values to be displayed.</param>
            public void SetValues( RequestSaveViewModel values )
            {
                // The incoming group is remembered separately, so it stays known after the user
                // changes the group selection.
                _originalPlacementGroupGuid = values.PlacementGroupGuid;
                _commentsView.Text = values.Comments;
                _campusView.SetSelection( values.CampusGuid );
                _stateView.SelectedValue = values.State.ConvertToString();
                _statusView.SelectedValue = values.StatusGuid.ToString();
                // A null date clears the picker rather than leaving a previous date.
                _futureFollowUpDateView.SelectedDate = values.FutureFollowUpDate?.DateTime;
                _connectorView.SetSelection( values.ConnectorGuid );
                // The group is selected before the role and status because those lists depend on
                // the selected group.
                _placementGroupView.SetSelection( values.PlacementGroupGuid );
                _placementGroupRoleView.SetSelection( values.PlacementGroupMemberRoleGuid );
                // Status options use the enum's integer value as a string, so the selection must
                // be made in that form to match.
                _placementGroupStatusView.SetSelection( values.PlacementGroupMemberStatus.ConvertToInt().ToString() );

                // Set attribute values.
                if ( values.AttributeValues != null )
                {
                    // Only fields whose key appears in the incoming values are set. Any other
                    // field keeps its current value.
                    foreach ( var kvp in _attributeFields )
                    {
                        if ( values.AttributeValues.TryGetValue( kvp.Key.Key, out var value ) )
                        {
                            var fieldType = IxroVo.FieldTypes.FieldType.GetFieldType( kvp.Key.FieldTypeGuid );
                            fieldType.SetEditValue( kvp.Value, kvp.Key.ConfigurationValues, value );
                        }
                    }
                }

                // Set member attribute values.
                if ( values.PlacementGroupMemberAttributeValues != null )
                {
                    // This only reaches member fields that already exist. Fields built later by
                    // the asynchronous update take values from the fetched defaults or the
                    // preserved values instead.
                    foreach ( var kvp in _memberAttributeFields )
                    {
                        if ( values.PlacementGroupMemberAttributeValues.TryGetValue( kvp.Key.Key, out var value ) )
                        {
                            var fieldType = IxroVo.FieldTypes.FieldType.GetFieldType( kvp.Key.FieldTypeGuid );
                            fieldType.SetEditValue( kvp.Value, kvp.Key.ConfigurationValues, value );
                        }
                    }
                }
            }

            /// <summary>
            /// Gets the values that have been entered into the view.
            /// </summary>
            /// <returns>Values that were entered.</returns>
            public RequestSaveViewModel GetValues()
            {
                // This must only be called after validation. When the state is FutureFollowUp and
                // no date is selected, SelectedDate.Value throws InvalidOperationException.
                return new RequestSaveViewModel
                {
                    ConnectorGuid = _connectorView.SelectedValueAsGuid,
                    Comments = _commentsView.Text,
                    CampusGuid = _campusView.SelectedValueAsGuid,
                    State = _stateView.SelectedValue.ConvertToEnum<ConnectionState>( ConnectionState.Active ),
                    StatusGuid = _statusView.SelectedValue.AsGuid(),
                    PlacementGroupGuid = _placementGroupView.SelectedValueAsGuid,
                    AttributeValues = GetAttributeValues(),
                    FutureFollowUpDate = _stateView.SelectedValue.ConvertToEnum<ConnectionState>( ConnectionState.Active ) == ConnectionState.FutureFollowUp
                        ? new DateTimeOffset( _futureFollowUpDateView.SelectedDate.Value )
                        : ( DateTimeOffset? ) null,
                    PlacementGroupMemberAttributeValues = GetMemberAttributeValues(),
                    /* Populate additional member properties when a group or role is selected. */
                    PlacementGroupMemberRoleGuid = _placementGroupView.SelectedValueAsGuid.HasValue
                    ? _placementGroupRoleView.SelectedValueAsGuid
                    : null,
                    PlacementGroupMemberStatus = _placementGroupView.SelectedValueAsGuid.HasValue
                    ? _placementGroupStatusView.SelectedValue.ConvertToEnum<GroupMemberStatus>( GroupMemberStatus.Pending )
                    : null,
                };
            }

            /// <summary>
            /// Called when a validation related field value has changed.
            /// </summary>
            private void OnValidationFieldsChanged()
            {
                // Listeners re-run validation, so any change to the set of visible or required
                // fields must raise this.
                ValidationFieldsChanged?.Invoke( this, EventArgs.Empty );
            }

            /// <summary>
            /// Called when the selected campus has changed.
            /// </summary>
            /// <param name="sender">The object that generated this event.</param>
            /// <param name="e">The event arguments.</param>
            private void CampusView_SelectedIndexChanged( object sender, EventArgs e )
            {
                // The group list depends on the campus. It is refreshed first, then the member
                // fields are rebuilt for whatever group and role remain selected.
                UpdateAvailableConnectors();
                UpdateAvailablePlacementGroups();
                OnValidationFieldsChanged();
                BeginUpdateGroupMemberAttributesAsync();
            }

            /// <summary>
            /// Called when the placement group has changed.
            /// </summary>
            /// <param name="sender">The object that caused the event.</param>
            /// <param name="e">The event arguments.</param>
            private void PlacementGroupView_SelectedIndexChanged( object sender, EventArgs e )
            {
                // Roles depend on the group, so the role list is refreshed and validation re-run.
                UpdateAvailablePlacementGroupRoles();
                OnValidationFieldsChanged();
            }

            /// <summary>
            /// Called when the state selection is changed.
            /// </summary>
            /// <param name="sender">The object that changed.</param>
            /// <param name="e">The event arguments.</param>
            private void StateView_PropertyChanged( object sender, PropertyChangedEventArgs e )
            {
                // The state list raises PropertyChanged for many properties. Only a change of the
                // selected value matters here.
                if ( e.PropertyName != nameof( RadioButtonList.SelectedValue ) )
                {
                    return;
                }

                var selectedState = _stateView.SelectedValue.ConvertToEnum<ConnectionState>( ConnectionState.Active );
                // The date field is hidden unless FutureFollowUp is selected, which matches when
                // it is validated and saved.
                _futureFollowUpDateView.IsVisible = selectedState == ConnectionState.FutureFollowUp;

                OnValidationFieldsChanged();
            }
        }

        #endregion
    }
}
