namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// The person's value for a challenge item.
    /// </summary>
    public class ChallengeItemValue
    {
        /// <summary>
        /// Whether the item is done.
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        /// The value entered.
        /// </summary>
        public string Value { get; set; }
    }
}
