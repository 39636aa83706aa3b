using System;
using System.Collections.Generic;

using Rock.Common.Mobile.Blocks.Content;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupMemberEdit
{
    /// <summary>
    /// The configuration for the Group Member Edit Block.
    /// </summary>
    public class Configuration : Rock.Common.Mobile.Blocks.Content.Configuration
    {
        /// <summary>
        /// Gets or sets the supported features.
        /// </summary>
        /// <value>
        /// The supported features.
        /// </value>
        public List<string> SupportedFeatures { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether role change is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if role change is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool AllowRoleChange { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether member status change is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if member status change is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool AllowMemberStatusChange { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether note edit is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if note edit is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool AllowNoteEdit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether communicationpreference change is allowed.
        /// </summary>
        /// <value>
        /// <c>true</c> if communicationpreference change is allowed; otherwise, <c>false</c>.
        /// </value>
        public bool AllowCommunicationPreferenceChange { get; set; }

        /// <summary>
        /// Gets or sets the group member detail page.
        /// </summary>
        /// <value>
        /// The group member detail page.
        /// </value>
        public Guid? MemberDetailPage { get; set; }

        /// <summary>
        /// Gets the delete navigation action.
        /// </summary>
        /// <value>
        /// The delete navigation action.
        /// </value>
        public MobileNavigationActionViewModel DeleteNavigationAction { get; set; }
    }
}
