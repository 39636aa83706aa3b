namespace IxroVo.Utilities
{
    /// <summary>
    /// An event to add to the device calendar.
    /// </summary>
    public class CalendarEvent
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the start, in the time zone <see cref="TimeZoneId"/>.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        /// <summary>
        /// Gets or sets the end, or <c>null</c> for none.
        /// </summary>
        public DateTime? EndDateTime { get; set; }

        /// <summary>
        /// Gets or sets how many minutes before the start the alarm goes off, or <c>null</c> for none.
        /// </summary>
        public int? AlarmInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the time zone of the dates.
        /// </summary>
        public string TimeZoneId { get; set; }

        /// <summary>
        /// Gets or sets the address of the event's page.
        /// </summary>
        public string Url { get; set; }
    }
}
