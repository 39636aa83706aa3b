namespace IxroVo.UI.Views
{
    /// <summary>
    /// Supplies the small view shown below the day number of each day of a month calendar.
    /// </summary>
    public interface ICalendarAccessoryViewProvider
    {
        /// <summary>
        /// Creates the view for one day.
        /// </summary>
        /// <param name="calendar">The calendar.</param>
        /// <returns>The view.</returns>
        View CreateAccessoryView( MonthCalendar calendar );

        /// <summary>
        /// Updates the view of a day for the events of that day.
        /// </summary>
        /// <param name="view">The view made by <see cref="CreateAccessoryView"/>.</param>
        /// <param name="calendar">The calendar.</param>
        /// <param name="date">The day.</param>
        void UpdateAccessoryViewForDate( View view, MonthCalendar calendar, DateTime date );
    }
}
