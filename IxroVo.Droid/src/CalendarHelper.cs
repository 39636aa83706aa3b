/*
 * Writes events into the device calendar through the Android calendar content provider.
 * GetDefaultCalendarId finds a calendar ID for AddEventToCalendar. That method inserts the event
 * row, takes the event ID from the returned URI, and then inserts a reminder row tied to that ID.
 * If the reminder insert fails, the event is deleted so no partial entry remains. Start and end
 * times are shifted from the event's time zone by DateTimeToJavaMilliseconds before they are
 * stored.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.Provider;
using IxroVo.Utilities;
using Xamarin.Essentials;

#nullable enable

namespace IxroVo.Droid
{
    /// <summary>
    /// Resolves the default calendar ID to use for adding calendar events.
    /// </summary>
    internal static class CalendarHelper
    {
        public static string? GetDefaultCalendarId()
        {
            var calendarUri = CalendarContract.Calendars.ContentUri;
            string[] calendarProjection = { CalendarContract.Calendars.InterfaceConsts.Id };
            var resolver = Platform.CurrentActivity.ContentResolver;
            // Only a calendar that is both visible and primary qualifies. With several matches the
            // first row wins, and with none the method returns null.
            var selection = "visible = 1 AND isPrimary = 1";
            var cur = resolver.Query(calendarUri, calendarProjection, selection, null, null);

            if (cur != null && cur.MoveToFirst())
            {
                return cur.GetString(0);
            }

            return null;
        }

        public static string? AddEventToCalendar(CalendarEvent calendarEvent, string calendarId)
        {
            var eventValues = new ContentValues();
            // Notes may be null, so the description starts empty. A non-blank URL is appended
            // after a blank line, e.g. notes "Bring ID" and URL u give "Bring ID\n\nu".
            var description = calendarEvent.Notes ?? string.Empty;

            if (calendarEvent.Url.IsNotNullOrWhiteSpace())
            {
                description += $"\n\n{calendarEvent.Url}";
            }

            eventValues.Put(CalendarContract.Events.InterfaceConsts.CalendarId, calendarId);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Title, calendarEvent.Title);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Description, description);
            eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtstart, DateTimeToJavaMilliseconds(calendarEvent.StartDateTime, calendarEvent.TimeZoneId));
            eventValues.Put(CalendarContract.Events.InterfaceConsts.EventTimezone, calendarEvent.TimeZoneId);

            if (calendarEvent.EndDateTime.HasValue)
            {
                eventValues.Put(CalendarContract.Events.InterfaceConsts.Dtend, DateTimeToJavaMilliseconds(calendarEvent.EndDateTime.Value, calendarEvent.TimeZoneId));
                eventValues.Put(CalendarContract.Events.InterfaceConsts.EventEndTimezone, calendarEvent.TimeZoneId);
            }
            else
            {
                // An event with no end time is flagged all-day and gets neither an end time nor an
                // end time zone.
                eventValues.Put(CalendarContract.Events.InterfaceConsts.AllDay, true);
            }

            if (calendarEvent.Location.IsNotNullOrWhiteSpace())
            {
                eventValues.Put(CalendarContract.Events.InterfaceConsts.EventLocation, calendarEvent.Location);
            }

            if (calendarEvent.AlarmInMinutes.HasValue)
            {
                // Only the flag is set here. The reminder minutes go into a separate reminders row
                // once the event ID is known.
                eventValues.Put(CalendarContract.Events.InterfaceConsts.HasAlarm, true);
            }

            var contentResolver = Platform.CurrentActivity.ContentResolver;
            var uri = contentResolver.Insert(CalendarContract.Events.ContentUri, eventValues);

            if (uri == null)
            {
                return null;
            }

            // The inserted row's URI ends in the new event ID, which links the reminder row and is
            // also returned to the caller.
            var eventId = uri.LastPathSegment;

            if (calendarEvent.AlarmInMinutes.HasValue)
            {
                var reminderValues = new ContentValues();

                try
                {
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.EventId, eventId);
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.Method, (int)RemindersMethod.Alert);
                    reminderValues.Put(CalendarContract.Reminders.InterfaceConsts.Minutes, calendarEvent.AlarmInMinutes.Value);

                    contentResolver.Insert(CalendarContract.Reminders.ContentUri, reminderValues);
                }
                catch
                {
                    // Clean up if the reminder couldn't be added
                    contentResolver.Delete(uri, null, null);

                    // The exception is rethrown after the delete, so callers see the failure
                    // rather than an event ID.
                    throw;
                }
            }

            return eventId;
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> in a specific time zone to the
        /// number of milliseconds since the Java epoch of 1970-01-01T00:00:00Z.
        /// </summary>
        /// <param name="dateTime">The date/time representation to convert.</param>
        /// <param name="timeZoneId">The time zone the date/time is represented in.</param>
        /// <returns>The number of milliseconds since the Java epoch.</returns>
        private static long DateTimeToJavaMilliseconds(DateTime dateTime, string timeZoneId)
        {
            var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            // Adds the local offset minus the target zone's offset, both taken at this date. For
            // example, local UTC+0 and zone UTC-5 add 0 - (-18000) = 18000 seconds, so 09:00
            // becomes 14:00. An unknown timeZoneId makes FindSystemTimeZoneById throw before this
            // line runs.
            dateTime = dateTime.AddSeconds(TimeZoneInfo.Local.GetUtcOffset(dateTime).TotalSeconds - timeZone.GetUtcOffset(dateTime).TotalSeconds);

            return dateTime.ToJavascriptMilliseconds();
        }
    }
}
