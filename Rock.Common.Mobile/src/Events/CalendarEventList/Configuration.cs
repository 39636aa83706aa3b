using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Events.CalendarEventList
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
        /// Gets or sets the day header.
        /// </summary>
        /// <value>
        /// The summary content.
        /// </value>
        public string DayHeaderTemplate { get; set; }

        /// <summary>
        /// Gets or sets the event template.
        /// </summary>
        /// <value>
        /// The event template.
        /// </value>
        public string EventTemplate { get; set; }

        /// <summary>
        /// Gets or sets the detail page.
        /// </summary>
        /// <value>
        /// The detail page.
        /// </value>
        public Guid? DetailPage { get; set; }

        /// <summary>
        /// For repeating events, this specifies if instances should start on the next available instance
        /// if that instance has already passed. If false, this will always show the next futur instance
        /// even if it occurred previously today.
        /// </summary>
        public bool HidePastEvents { get; set; }
    }
}
