using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Events.CalendarView
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets a collection of audiences to display and filter with.
        /// </summary>
        /// <value>
        /// A collection of <see cref="EventAudience"/> objects that contain the audiences.
        /// </value>
        public List<EventAudience> Audiences { get; set; }

        /// <summary>
        /// Gets or sets the summary content.
        /// </summary>
        /// <value>
        /// The summary content.
        /// </value>
        public string SummaryContent { get; set; }

        /// <summary>
        /// Gets or sets the detail page.
        /// </summary>
        /// <value>
        /// The detail page.
        /// </value>
        public string DetailPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to show the audience filter.
        /// </summary>
        /// <value>
        ///   <c>true</c> to show audiences for filtering; otherwise, <c>false</c>.
        /// </value>
        public bool ShowFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to include campus filter.
        /// </summary>
        /// <value>
        /// Whether include campus filter in Fether Event Instance List.
        /// </value>
        public bool IncludeCampusFilter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether calendar day entries should show
        /// per-audience indicators or combine them all into a single one.
        /// </summary>
        /// <value>
        ///   <c>true</c> if per-audience indicators should be shown; otherwise, <c>false</c>.
        /// </value>
        public bool ShowPerAudienceEventIndicators { get; set; }

        /// <summary>
        /// Whether to show all events in detail.
        /// </summary>
        public bool ShowAllEventsInDetail { get; set; }
    }
}
