using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleUnavailability
{
    /// <summary>
    /// Contains information about what content is to be shown on the client.
    /// </summary>
    public class GetContentViewModel
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the group's information.
        /// </summary>
        /// <value>
        /// The group information.
        /// </value>
        public List<ListItemViewModel> GroupInformation { get; set; }

        /// <summary>
        /// Gets or sets the family information.
        /// </summary>
        /// <value>
        /// The family member information.
        /// </value>
        public List<ListItemViewModel> FamilyMemberInformation { get; set; }

        /// <summary>
        /// Gets or sets is the description required.
        /// </summary>
        /// <value>
        /// Indicates whether optional note on an apology should be required.
        /// </value>
        public bool IsDescriptionRequired { get; set; }
    }
}
