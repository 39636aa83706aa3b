using System;
using System.Collections.Generic;
using System.Linq;

namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// The challenge of one day: its items and the person's values for them.
    /// </summary>
    public class DailyChallenge
    {
        /// <summary>
        /// The unique identifier of the challenge day.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The content shown above the items.
        /// </summary>
        public string HeaderContent { get; set; }

        /// <summary>
        /// Whether the person has completed the day: each item has a value marked complete.
        /// </summary>
        public bool IsComplete => ChallengeItems?.Count > 0 && ChallengeItems.All( i => ChallengeItemValues?.GetValueOrDefault( i.Guid )?.IsComplete == true );

        /// <summary>
        /// The items of the day.
        /// </summary>
        public List<ChallengeItem> ChallengeItems { get; set; }

        /// <summary>
        /// The person's values, by item Guid.
        /// </summary>
        public Dictionary<Guid, ChallengeItemValue> ChallengeItemValues { get; set; }

        /// <summary>
        /// The attribute values of the day, by key.
        /// </summary>
        public Dictionary<string, string> AttributeValues { get; set; }
    }
}
