namespace IxroVo.UI.Views
{
    /// <summary>
    /// An event shown on a calendar.
    /// </summary>
    public interface ICalendarEvent
    {
        /// <summary>
        /// Gets the date and time the event starts.
        /// </summary>
        DateTime StartDateTime { get; }
    }
}
