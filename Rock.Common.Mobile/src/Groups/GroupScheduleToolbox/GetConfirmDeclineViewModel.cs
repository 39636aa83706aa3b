using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleToolbox
{
    /// <summary>
    /// Contains information about what content is to be shown on the client.
    /// </summary>
    public class GetConfirmDeclineViewModel
    {
        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the decline reasons that can be selected.
        /// </summary>
        /// <value>
        /// The decline reasons.
        /// </value>
        public List<MobileDefinedValue> DeclineReasons { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a decline reason selection is required.
        /// </summary>
        /// <value>
        /// Indicates whether decline reason selection is required.
        /// </value>
        public bool DeclineReasonRequired { get; set; }
    }

    /// <summary>
    /// Contains the content for the client to show once an action has been reported.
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
    }
}
