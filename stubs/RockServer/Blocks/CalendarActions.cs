// Stands in for the server side of the calendar blocks: CalendarEventList (A9149623-6A82-4F25-8F4D-0961557BE78C)
// and CalendarView (14B447B3-6117-4142-92E7-E3F289106140).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The calendar actions over the data's <c>CalendarEvents</c>: { Guid, Id, Name, Summary, Location, CampusGuid,
/// Audiences (guids), DurationMinutes } that happen once (<c>StartDateTime</c>) or every week
/// (<c>DayOfWeek</c> and <c>Time</c>, from an optional <c>FirstDate</c>).
/// </summary>
public static class CalendarActions
{
    private static readonly string[] RuleKeys = { "DayOfWeek", "Time", "FirstDate", "DurationMinutes" };

    /// <summary>
    /// Answers the occurrences that start from <c>BeginDate</c> (inclusive) to <c>EndDate</c> (exclusive), by start:
    /// each event with its <c>StartDateTime</c> and <c>EndDateTime</c>; the range may span at most a year.
    /// </summary>
    [BlockAction( "A9149623-6A82-4F25-8F4D-0961557BE78C", "GetEvents" )]
    [BlockAction( "14B447B3-6117-4142-92E7-E3F289106140", "GetEvents" )]
    public static IResult GetEvents( BlockActionContext context )
    {
        var begin = NotesHelpers.Date( context.Body["BeginDate"] );
        var end = NotesHelpers.Date( context.Body["EndDate"] );

        if ( begin == null || end == null || end <= begin || ( end - begin ).Value.TotalDays > 366 )
        {
            return NotesHelpers.Invalid( "A date range of at most a year is required." );
        }

        var occurrences = NotesHelpers.Items( context.Data, "CalendarEvents" )
            .SelectMany( e => Starts( e, begin.Value, end.Value ).Select( start => Occurrence( e, start ) ) )
            .OrderBy( o => ( string ) o["StartDateTime"] );

        return BlockActions.Json( new JsonArray( occurrences.ToArray() ) );
    }

    /// <summary>
    /// Gets the starts of an event within a range.
    /// </summary>
    private static IEnumerable<DateTime> Starts( JsonObject calendarEvent, DateTime begin, DateTime end )
    {
        if ( NotesHelpers.Date( calendarEvent["StartDateTime"] ) is DateTime once )
        {
            return once >= begin && once < end ? new[] { once } : Array.Empty<DateTime>();
        }

        var day = Enum.Parse<DayOfWeek>( ( string ) calendarEvent["DayOfWeek"], true );
        var time = TimeSpan.Parse( ( string ) calendarEvent["Time"] );
        var first = NotesHelpers.Date( calendarEvent["FirstDate"] ) ?? DateTime.MinValue;
        var date = begin.Date.AddDays( ( ( int ) day - ( int ) begin.DayOfWeek + 7 ) % 7 );

        return Enumerable.Range( 0, 54 ).Select( w => date.AddDays( 7 * w ).Add( time ) ).Where( s => s >= begin && s < end && s >= first );
    }

    /// <summary>
    /// Builds one occurrence of an event: the event without its rule, with its start and end.
    /// </summary>
    private static JsonNode Occurrence( JsonObject calendarEvent, DateTime start )
    {
        var occurrence = calendarEvent.DeepClone().AsObject();

        foreach ( var key in RuleKeys )
        {
            occurrence.Remove( key );
        }

        occurrence["StartDateTime"] = NotesHelpers.DateText( start );
        occurrence["EndDateTime"] = NotesHelpers.DateText( start.AddMinutes( BlockHelpers.Number( calendarEvent["DurationMinutes"] ) ) );

        return occurrence;
    }
}
