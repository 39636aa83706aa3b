/*
 * View models for the request detail screen. A shared base holds the request fields; an edit model
 * adds the lists to choose from, and a save model adds placement member details. Activities,
 * placement groups with roles, activity options and workflow launch results are also defined.
 * Entities are referenced by GUID here.
 */
using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail
{
    /// <summary>
    /// Fields shared by the edit and save models.
    /// </summary>
    public abstract class RequestViewModelBase
    {
        public Guid? ConnectorGuid { get; set; }
        public string Comments { get; set; }
        public Guid? CampusGuid { get; set; }
        public Guid? PlacementGroupGuid { get; set; }
        public ConnectionState State { get; set; }
        /// <summary>
        /// Unlike the other references in this base, the status GUID is not nullable, so a status
        /// is required.
        /// </summary>
        public Guid StatusGuid { get; set; }
    }

    public class WorkflowTypeItemViewModel
    {
        public Guid Guid { get; set; }
        public string IconClass { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Sent for editing: the current values from the base, plus the connectors, campuses, placement
    /// groups, statuses and attributes to pick from.
    /// </summary>
    public class RequestEditViewModel : RequestViewModelBase
    {
        public List<ConnectorItemViewModel> Connectors { get; set; }
        public List<ListItemViewModel> Campuses { get; set; }
        public List<PlacementGroupItemViewModel> PlacementGroups { get; set; }
        public List<ListItemViewModel> Statuses { get; set; }
        public DateTimeOffset? FutureFollowUpDate { get; set; }
        public List<ClientEditableAttributeValueViewModel> Attributes { get; set; }
        public Dictionary<string, string> AttributeValues { get; set; }
    }

    /// <summary>
    /// Sent back when saving: values only, no choice lists, plus the placement group member's role,
    /// status and attribute values.
    /// </summary>
    public class RequestSaveViewModel : RequestViewModelBase
    {
        public DateTimeOffset? FutureFollowUpDate { get; set; }
        public Dictionary<string, string> AttributeValues { get; set; }
        public Guid? PlacementGroupMemberRoleGuid { get; set; }
        /// <summary>
        /// Uses the GroupMemberStatus enum, whereas the add-request save bag sends this status as
        /// an int.
        /// </summary>
        public GroupMemberStatus? PlacementGroupMemberStatus { get; set; }
        public Dictionary<string, string> PlacementGroupMemberAttributeValues { get; set; }
    }

    /// <summary>
    /// One activity on a request; the type appears both as a GUID and as a display string.
    /// </summary>
    public class ActivityViewModel
    {
        public Guid ActivityTypeGuid { get; set; }
        public string Note { get; set; }
        public string ActivityType { get; set; }
        public Guid? ConnectorGuid { get; set; }
        public Guid Guid { get; set; }
        public ConnectorItemViewModel Connector { get; set; }
        public DateTimeOffset CreatedDateTime { get; set; }
        public bool IsModifiable { get; set; }
        public int ConnectionRequestId { get; set; }
    }

    public class PlacementGroupItemViewModel
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public Guid? CampusGuid { get; set; }
        public List<PlacementGroupRoleItemViewModel> Roles { get; set; }
    }

    public class PlacementGroupRoleItemViewModel
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public List<GroupMemberStatus> Statuses { get; set; }
    }

    public class ActivityOptionsViewModel
    {
        public List<ListItemViewModel> ActivityTypes { get; set; }
        public List<ConnectorItemViewModel> Connectors { get; set; }
    }

    /// <summary>
    /// Outcome of launching a workflow: optional type and workflow GUIDs, an entry-form flag, a
    /// message and errors.
    /// </summary>
    public class ConnectionWorkflowLaunchedViewModel
    {
        public Guid? WorkflowTypeGuid { get; set; }
        public Guid? WorkflowGuid { get; set; }
        public bool HasActiveEntryForm { get; set; }
        public string Message { get; set; }
        public IList<string> Errors { get; set; }
    }

    /// <summary>
    /// Data for an activity detail screen: the option lists plus the current note, connector and
    /// activity type.
    /// </summary>
    public class ConnectionRequestActivityDetailBag
    {
        public ActivityOptionsViewModel ActivityOptions { get; set; }
        public string Note { get; set; }
        public Guid? ActivityCurrentConnectorGuid { get; set; }
        public Guid? ActivityTypeGuid { get; set; }
        public string ActivityType { get; set; }
    }
}
