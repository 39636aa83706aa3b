using System;
using System.Collections.Generic;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail
{
    /// <summary>
    /// A connection request as the detail block shows it.
    /// </summary>
    public class RequestViewModel : RequestViewModelBase
    {
        /// <summary>
        /// The identifier of the request.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The unique identifier of the request.
        /// </summary>
        public Guid ConnectionRequestGuid { get; set; }

        /// <summary>
        /// The person requesting.
        /// </summary>
        public Guid PersonGuid { get; set; }

        /// <summary>
        /// The requester's full name.
        /// </summary>
        public string PersonFullName { get; set; }

        /// <summary>
        /// The requester's email address.
        /// </summary>
        public string PersonEmail { get; set; }

        /// <summary>
        /// The requester's mobile number.
        /// </summary>
        public string PersonMobileNumber { get; set; }

        /// <summary>
        /// The URL of the requester's photo.
        /// </summary>
        public string PersonProfilePhotoUrl { get; set; }

        /// <summary>
        /// The requester's connection status.
        /// </summary>
        public string PersonConnectionStatusName { get; set; }

        /// <summary>
        /// The opportunity requested.
        /// </summary>
        public string OpportunityName { get; set; }

        /// <summary>
        /// The campus of the request.
        /// </summary>
        public string CampusName { get; set; }

        /// <summary>
        /// The status of the request.
        /// </summary>
        public string StatusName { get; set; }

        /// <summary>
        /// When the request was made.
        /// </summary>
        public DateTimeOffset? RequestDate { get; set; }

        /// <summary>
        /// The name of the connector, or empty when unassigned.
        /// </summary>
        public string ConnectorFullName { get; set; }

        /// <summary>
        /// The name of the placement group, or empty when not assigned.
        /// </summary>
        public string PlacementGroupName { get; set; }

        /// <summary>
        /// Whether the request is critical.
        /// </summary>
        public bool IsCritical { get; set; }

        /// <summary>
        /// Whether the request has been idle too long.
        /// </summary>
        public bool IsIdle { get; set; }

        /// <summary>
        /// Whether the current person may edit the request.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Whether the requester can be connected now.
        /// </summary>
        public bool CanConnect { get; set; }

        /// <summary>
        /// Whether the Connect button is shown.
        /// </summary>
        public bool ShowConnectButton { get; set; }

        /// <summary>
        /// The XAML shown at the top of the request.
        /// </summary>
        public string HeaderContent { get; set; }

        /// <summary>
        /// The XAML of the activities, from older servers.
        /// </summary>
        public string ActivityContent { get; set; }

        /// <summary>
        /// The attribute values of the request.
        /// </summary>
        public List<ClientEditableAttributeValueViewModel> Attributes { get; set; }

        /// <summary>
        /// The activities of the request.
        /// </summary>
        public List<ActivityViewModel> Activities { get; set; }

        /// <summary>
        /// The workflows that can be launched for the request.
        /// </summary>
        public List<WorkflowTypeItemViewModel> WorkflowTypes { get; set; }

        /// <summary>
        /// The requirements of the placement group.
        /// </summary>
        public List<PlacementGroupRequirementViewModel> PlacementGroupRequirements { get; set; }
    }
}
