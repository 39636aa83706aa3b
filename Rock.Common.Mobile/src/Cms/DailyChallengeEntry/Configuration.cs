namespace Rock.Common.Mobile.Blocks.Cms.DailyChallengeEntry
{
    /// <summary>
    /// The settings of the daily challenge entry block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The Lava template that renders the challenge.
        /// </summary>
        public string Template { get; set; }
    }
}
