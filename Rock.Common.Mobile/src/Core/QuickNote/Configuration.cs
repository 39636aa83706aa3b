namespace Rock.Common.Mobile.Blocks.Core.QuickNote
{
    /// <summary>
    /// Configuration sent to the mobile client for the quick note block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The placeholder text displayed when adding a new note
        /// </summary>
        public string PlaceholderText { get; set; }
    }
}
