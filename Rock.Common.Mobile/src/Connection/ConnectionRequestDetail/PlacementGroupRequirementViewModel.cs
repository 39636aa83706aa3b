using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail
{
    /// <summary>
    /// A requirement of the placement group and whether the requester meets it.
    /// </summary>
    public class PlacementGroupRequirementViewModel
    {
        /// <summary>
        /// The unique identifier of the requirement.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The text of the requirement.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Whether the requirement is checked off by hand rather than computed.
        /// </summary>
        public bool IsManual { get; set; }

        /// <summary>
        /// Whether the requester meets it.
        /// </summary>
        public MeetsGroupRequirement MeetsGroupRequirement { get; set; }

        /// <summary>
        /// Whether the requester cannot be added to the group without meeting it.
        /// </summary>
        public bool MustMeetRequirementToAddMember { get; set; }
    }
}
