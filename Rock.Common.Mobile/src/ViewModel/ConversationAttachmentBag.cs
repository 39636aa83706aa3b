namespace Rock.Common.Mobile.ViewModel
{
    /// <summary>
    /// A file attached to an SMS message.
    /// </summary>
    public class ConversationAttachmentBag
    {
        /// <summary>
        /// The name of the file.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// The URL of the file.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// The URL of a thumbnail of the file.
        /// </summary>
        public string ThumbnailUrl { get; set; }
    }
}
