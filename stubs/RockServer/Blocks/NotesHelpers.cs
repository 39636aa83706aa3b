// Stands in for the server's data access of notes, reminders, events, live experiences and check-in:
// their lists, copied once from the seed into a store the requests change, with dates relative to today.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace RockServer.Blocks;

/// <summary>
/// Helpers shared by the notes, reminder, calendar, experience and check-in handlers.
/// </summary>
internal static class NotesHelpers
{
    private static readonly Regex RelativeDate = new( @"^today([+-]\d+)?(?: (\d\d:\d\d))?$" );

    /// <summary>
    /// Gets the list of that name kept in memory; the first time it is a copy of the seed's list,
    /// its "today±N HH:mm" values turned into dates.
    /// </summary>
    /// <param name="data">The server's data.</param>
    /// <param name="name">The name of the list (e.g. Notes, Reminders).</param>
    /// <returns>The list.</returns>
    public static JsonArray Store( RockData data, string name )
    {
        var store = data.Table( "NotesAreaStore" );

        if ( store[name] is not JsonArray list )
        {
            store[name] = list = new JsonArray( data.List( name ).Select( i => Resolve( i.DeepClone() ) ).ToArray() );
        }

        return list;
    }

    /// <summary>
    /// Gets the items of a stored list.
    /// </summary>
    /// <param name="data">The server's data.</param>
    /// <param name="name">The name of the list.</param>
    /// <returns>The items.</returns>
    public static IEnumerable<JsonObject> Items( RockData data, string name ) => Store( data, name ).Select( i => i.AsObject() ).ToList();

    /// <summary>
    /// Finds the item of a stored list whose key has the value (guids and texts compared without regard to case).
    /// </summary>
    /// <param name="data">The server's data.</param>
    /// <param name="name">The name of the list.</param>
    /// <param name="value">The value, may be null.</param>
    /// <param name="key">The key, Guid by default.</param>
    /// <returns>The item, or null.</returns>
    public static JsonObject Find( RockData data, string name, JsonNode value, string key = "Guid" )
    {
        return Same( value, null ) ? null : Items( data, name ).FirstOrDefault( i => Same( i[key], value ) );
    }

    /// <summary>
    /// Tells whether two JSON values have the same text, ignoring case (both null counts as the same).
    /// </summary>
    public static bool Same( JsonNode a, JsonNode b )
    {
        return string.Equals( BlockHelpers.Text( a ) ?? string.Empty, BlockHelpers.Text( b ) ?? string.Empty, StringComparison.OrdinalIgnoreCase );
    }

    /// <summary>
    /// Gets the next free integer id of a stored list.
    /// </summary>
    public static int NextId( RockData data, string name ) => Items( data, name ).Select( i => BlockHelpers.Number( i["Id"] ) ).DefaultIfEmpty( 0 ).Max() + 1;

    /// <summary>
    /// Gets the person with that person guid.
    /// </summary>
    public static JsonObject Person( RockData data, JsonNode personGuid ) => data.FindPerson( "PersonGuid", BlockHelpers.Text( personGuid ) );

    /// <summary>
    /// Gets the full name of a person ("Anna Berg").
    /// </summary>
    public static string FullName( JsonObject person ) => person == null ? null : $"{person["NickName"] ?? person["FirstName"]} {person["LastName"]}";

    /// <summary>
    /// Tells whether the signed-in person is an administrator.
    /// </summary>
    public static bool IsAdministrator( BlockActionContext context )
    {
        var administrators = context.Data.Settings["AdministratorGroupGuid"];

        return context.Person?["SecurityGroupGuids"] is JsonArray groups && groups.Any( g => Same( g, administrators ) );
    }

    /// <summary>
    /// Reads a date the app sent (with or without an offset) as its clock time.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The date and time, or null.</returns>
    public static DateTime? Date( JsonNode node ) => DateTimeOffset.TryParse( BlockHelpers.Text( node ), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var date ) ? date.DateTime : null;

    /// <summary>
    /// Writes a date as the data keeps it and as the app reads a DateTime: "yyyy-MM-ddTHH:mm:ss".
    /// </summary>
    public static string DateText( DateTime date ) => date.ToString( "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture );

    /// <summary>
    /// Writes a date as the app reads a DateTimeOffset (the server's offset).
    /// </summary>
    public static JsonNode OffsetText( JsonNode date )
    {
        return Date( date ) is DateTime value ? new DateTimeOffset( DateTime.SpecifyKind( value, DateTimeKind.Unspecified ), TimeZoneInfo.Local.GetUtcOffset( value ) ).ToString( "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture ) : null;
    }

    /// <summary>
    /// Answers a 400 error with a message for the user.
    /// </summary>
    public static IResult Invalid( string message ) => BlockActions.Error( 400, message );

    /// <summary>
    /// Replaces the "today", "today+3" or "today-1 09:30" strings of a seeded item by dates.
    /// </summary>
    private static JsonNode Resolve( JsonNode node )
    {
        foreach ( var (key, value) in node.AsObject().ToList() )
        {
            var match = RelativeDate.Match( BlockHelpers.Text( value ) ?? string.Empty );

            if ( value is JsonValue && match.Success )
            {
                var date = DateTime.Today.AddDays( match.Groups[1].Success ? int.Parse( match.Groups[1].Value ) : 0 );

                node[key] = DateText( match.Groups[2].Success ? date.Add( TimeSpan.Parse( match.Groups[2].Value ) ) : date );
            }
        }

        return node;
    }
}
