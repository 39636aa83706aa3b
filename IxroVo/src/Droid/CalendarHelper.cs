/*
 * Writes events into the device calendar through the Android calendar content provider, using the
 * current activity's content resolver. GetDefaultCalendarId finds a calendar ID that
 * AddEventToCalendar can take. AddEventToCalendar inserts an event row and then a reminder row
 * tied to the new event's ID, and it removes the event again if the reminder insert fails. Event
 * times are shifted out of the event's time zone before they are stored as milliseconds.
 */
using Android.Content;
using Android.Provider;

using CalendarEvent = IxroVo.Utilities.CalendarEvent;

using IxroVo.Utilities;
using Rock.Utility;

namespace IxroVo.Droid;

/// <summary>
/// Helpers for adding calendar events.
/// </summary>
static class CalendarHelper
{
    /// <summary>
    /// Gets the default calendar ID.
    /// </summary>
    /// <returns>A string containing the calendar ID; or <c>null</c> if none found.</returns>
    public static string GetDefaultCalendarId()
    {
        var uri = CalendarContract.Calendars.ContentUri;
        var columns = new[] { CalendarContract.Calendars.InterfaceConsts.Id };
        var contentResolver = Platform.CurrentActivity.ContentResolver;
        // Only a calendar that is both visible and marked primary matches. When several match, the
        // first row returned is used.
        var selection = $"{CalendarContract.Calendars.InterfaceConsts.Visible} = 1 AND {CalendarContract.Calendars.InterfaceConsts.IsPrimary} = 1";
        var cursor = contentResolver.Query( uri, columns, selection, null, null );

        // A null cursor and a query with no matching row both fall through to returning null.
        if ( cursor != null && cursor.MoveToFirst() )
        {
            return cursor.GetString( 0 );
        }

        return null;
    }

    /// <summary>
    /// Adds the event to calendar.
    /// </summary>
    /// <param name="calendarEvent">The calendar event.</param>
    /// <param name="calendarId">The calendar ID.</param>
    /// <returns>The ID of the calendar event.</returns>
    public static string AddEventToCalendar( CalendarEvent calendarEvent, string calendarId )
    {
        var values = new ContentValues();

        // Example: with Notes null and Url set, the description is two newlines followed by the
        // URL. A blank Url leaves the notes unchanged.
        var notes = calendarEvent.Notes ?? string.Empty;

        if ( calendarEvent.Url.IsNotNullOrWhiteSpace() )
        {
            notes = $"{notes}\n\n{calendarEvent.Url}";
        }

        values.Put( CalendarContract.Events.InterfaceConsts.CalendarId, calendarId );
        values.Put( CalendarContract.Events.InterfaceConsts.Title, calendarEvent.Title );
        values.Put( CalendarContract.Events.InterfaceConsts.Description, notes );
        values.Put( CalendarContract.Events.InterfaceConsts.Dtstart, DateTimeToJavaMilliseconds( calendarEvent.StartDateTime, calendarEvent.TimeZoneId ) );
        values.Put( CalendarContract.Events.InterfaceConsts.EventTimezone, calendarEvent.TimeZoneId );

        if ( calendarEvent.EndDateTime.HasValue )
        {
            values.Put( CalendarContract.Events.InterfaceConsts.Dtend, DateTimeToJavaMilliseconds( calendarEvent.EndDateTime.Value, calendarEvent.TimeZoneId ) );
            values.Put( CalendarContract.Events.InterfaceConsts.EventEndTimezone, calendarEvent.TimeZoneId );
        }
        else
        {
            values.Put( CalendarContract.Events.InterfaceConsts.AllDay, true );
        }

        if ( calendarEvent.Location.IsNotNullOrWhiteSpace() )
        {
            values.Put( CalendarContract.Events.InterfaceConsts.EventLocation, calendarEvent.Location );
        }

        if ( calendarEvent.AlarmInMinutes.HasValue )
        {
            // This only flags that an alarm exists. The reminder row needs the event ID, so it is
            // inserted after the event row.
            values.Put( CalendarContract.Events.InterfaceConsts.HasAlarm, true );
        }

        var contentResolver = Platform.CurrentActivity.ContentResolver;
        var eventUri = contentResolver.Insert( CalendarContract.Events.ContentUri, values );

        if ( eventUri == null )
        {
            return null;
        }

        // The inserted row's URI ends with the new event ID, which is used both for the reminder
        // row and as the return value.
        var eventId = eventUri.LastPathSegment;

        if ( calendarEvent.AlarmInMinutes.HasValue )
        {
            try
            {
                var reminderValues = new ContentValues();
                reminderValues.Put( CalendarContract.Reminders.InterfaceConsts.EventId, eventId );
                reminderValues.Put( CalendarContract.Reminders.InterfaceConsts.Method, ( int ) RemindersMethod.Alert );
                reminderValues.Put( CalendarContract.Reminders.InterfaceConsts.Minutes, calendarEvent.AlarmInMinutes.Value );

                contentResolver.Insert( CalendarContract.Reminders.ContentUri, reminderValues );
            }
            catch
            {
                // Removes the just-created event so that a failed reminder insert does not leave
                // an event behind, then rethrows the original exception.
                contentResolver.Delete( eventUri, null, null );

                throw;
            }
        }

        return eventId;
    }

    private static long DateTimeToJavaMilliseconds( DateTime dateTime, string timeZoneId )
    {
        var tz = TimeZoneInfo.FindSystemTimeZoneById( timeZoneId );
        // Example: with a local offset of UTC-5 and an event zone of UTC-8, the shift is -5h -
        // (-8h) = +3h, so 09:00 in the event's zone becomes 12:00, the same instant in local
        // wall-clock time. Both offsets are read at the unshifted time. An unknown zone ID makes
        // FindSystemTimeZoneById throw.
        dateTime = dateTime.AddSeconds( TimeZoneInfo.Local.GetUtcOffset( dateTime ).TotalSeconds - tz.GetUtcOffset( dateTime ).TotalSeconds );
        return dateTime.ToJavascriptMilliseconds();
    }
}
