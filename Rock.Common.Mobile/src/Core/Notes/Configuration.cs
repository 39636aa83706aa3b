namespace Rock.Common.Mobile.Blocks.Core.Notes
{
    /// <summary>
    /// The settings of the notes block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// How many notes are loaded at a time.
        /// </summary>
        public int PageLoadSize { get; set; }

        /// <summary>
        /// Whether notes are shown through the server's Lava template instead of the native list.
        /// </summary>
        public bool UseTemplate { get; set; }

        /// <summary>
        /// The image shown for a person without a photo.
        /// </summary>
        public string DefaultProfileImageUrl { get; set; }

        /// <summary>
        /// Whether the editor offers to mark a note as an alert.
        /// </summary>
        public bool ShowIsAlert { get; set; }

        /// <summary>
        /// Whether the editor offers to mark a note as private.
        /// </summary>
        public bool ShowIsPrivate { get; set; }
    }
}
