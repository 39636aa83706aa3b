using System;

namespace Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference
{
    /// <summary>
    /// Contains information about what content is to be shown on the client.
    /// </summary>
    public class GetLandingPageContentViewModel
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [skip page].
        /// </summary>
        /// <value>
        /// <c>true</c> if [skip page]; otherwise, <c>false</c>.
        /// </value>
        public bool SkipPage { get; set; }
        /// <summary>
        /// Gets or sets the group unique identifier.
        /// </summary>
        /// <value>
        /// The group unique identifier.
        /// </value>
        public Guid? GroupGuid { get; set; }
    }
}
