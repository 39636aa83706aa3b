using System;

namespace Rock.Common.Mobile.Blocks.Events.InteractiveExperienceOccurrences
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
        /// Gets or sets the login page.
        /// </summary>
        /// <value>
        /// The login page.
        /// </value>
        public Guid? LoginPageGuid { get; set; }

        /// <summary>
        /// Gets or sets the refresh interval.
        /// </summary>
        /// <value>
        /// The refresh interval.
        /// </value>
        public int? RefreshInterval { get; set; }
    }
}
