namespace Rock.Common.Mobile.Blocks.Events.LiveExperience
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets a value indicating whether location should always be requested.
        /// </summary>
        /// <value>
        /// <c>true</c> if location should always be requested; otherwise, <c>false</c>.
        /// </value>
        public bool AlwaysRequestLocation { get; set; }

        /// <summary>
        /// Gets or sets the URL to load.
        /// </summary>
        /// <value>
        /// The URL to load.
        /// </value>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display should stay on while
        /// the page is being shown.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the display should stay on; otherwise, <c>false</c>.
        /// </value>
        public bool KeepScreenOn { get; set; }
    }
}
