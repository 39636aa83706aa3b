/*
 * Data sent to save a connection request: string identifiers for the requester, type, opportunity,
 * connector, status, campus, placement group and role. It also carries comments, state, an
 * optional follow-up date and attribute values.
 */
using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Connection.AddConnectionRequest
{
    public class SaveConnectionRequestRequestBag
    {
        public string RequesterId { get; set; }

        public string ConnectionTypeId { get; set; }

        public string ConnectionOpportunityId { get; set; }

        public string ConnectorId { get; set; }

        public string StatusId { get; set; }

        public string CampusId { get; set; }

        public string Comments { get; set; }

        public string PlacementGroupId { get; set; }

        public string PlacementGroupMemberRoleId { get; set; }

        /// <summary>
        /// Unlike the string identifiers, the member status is sent as a nullable int.
        /// </summary>
        public int? PlacementGroupMemberStatusValue { get; set; }

        public ConnectionState State { get; set; }

        public DateTimeOffset? FutureFollowupDate { get; set; }

        public Dictionary<string, string> AttributeValues { get; set; }
    }
}
