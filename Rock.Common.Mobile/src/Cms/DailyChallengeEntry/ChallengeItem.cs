using System;

namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// An item of a daily challenge.
    /// </summary>
    public class ChallengeItem
    {
        /// <summary>
        /// The unique identifier of the item.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The title of the item.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The content of the item.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The kind of value the person enters, or empty when the item is only ticked off.
        /// </summary>
        public string InputType { get; set; }
    }
}
