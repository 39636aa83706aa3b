namespace Rock.Common.Mobile.Blocks.Security.OnboardPerson
{
    /// <summary>
    /// A topic the person may say they are interested in.
    /// </summary>
    public class InterestTopic
    {
        /// <summary>
        /// The key of the topic, sent back when chosen.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The title of the topic.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Whether the person is interested in the topic.
        /// </summary>
        public bool IsInterested { get; set; }

        /// <summary>
        /// Whether this is the last topic in the list, so no divider follows it.
        /// </summary>
        public bool IsLast { get; set; }
    }
}
