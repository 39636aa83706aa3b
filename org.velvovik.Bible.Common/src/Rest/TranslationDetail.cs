namespace org.velvovik.Bible.Common.Rest
{
    /// <summary>
    /// Id is the value to send when querying the other API methods for this translation.
    /// </summary>
    public class TranslationDetail
    {
        /// <summary>
        /// The reference ID to be used when query API methods.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// The original name of the translation.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// A short description of the translation.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Copyright information for this translation.
        /// </summary>
        public string Copyright { get; set; }
    }
}
