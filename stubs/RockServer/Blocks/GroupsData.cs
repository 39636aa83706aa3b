// Stands in for the server's group, membership, family and schedule data access shared by the group blocks
// (GroupsActions.cs and GroupsScheduleActions.cs).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// Reads and changes the seed's groups (with their <c>Roles</c>, <c>Members</c>, <c>Locations</c> and
/// <c>Attendances</c>), <c>Families</c>, <c>Schedules</c> and <c>ScheduleTemplates</c>. A member is
/// <c>{ Guid, PersonGuid, GroupRoleGuid, GroupMemberStatus, Note, CommunicationPreference, AttributeValues }</c>;
/// an attendance is <c>{ Guid, PersonGuid, ScheduleGuid, LocationGuid, StartDateTime | Occurrence, Status, DeclineReasonGuid, DidAttend }</c>.
/// </summary>
internal static class GroupsData
{
    /// <summary>
    /// The text that a list template holds where its merged items go.
    /// </summary>
    private const string ItemsMarker = "{% Items %}";

    /// <summary>
    /// Gets a list of an object, adding it empty when missing.
    /// </summary>
    public static JsonArray Array( JsonObject item, string name ) => ( item[name] ??= new JsonArray() ).AsArray();

    /// <summary>
    /// Tells whether two values hold the same guid.
    /// </summary>
    public static bool Same( JsonNode a, JsonNode b ) => BlockHelpers.AsGuid( a ) is Guid guid && guid == BlockHelpers.AsGuid( b );

    /// <summary>
    /// Tells whether a value holds the guid written as text.
    /// </summary>
    public static bool Same( JsonNode a, string b ) => Guid.TryParse( b, out var guid ) && BlockHelpers.AsGuid( a ) == guid;

    /// <summary>
    /// Gets a group by its guid.
    /// </summary>
    public static JsonObject Group( RockData data, string guid ) => data.List( "Groups" ).FirstOrDefault( g => Same( g["Guid"], guid ) );

    /// <summary>
    /// Gets the group of a request: the body's <c>GroupGuid</c>, else the page parameter, else the block's <c>Settings.GroupGuid</c>.
    /// </summary>
    public static JsonObject Group( BlockActionContext context )
    {
        var guid = BlockHelpers.Text( context.Body["GroupGuid"] )
            ?? context.PageParameters.GetValueOrDefault( "GroupGuid" )
            ?? BlockHelpers.Text( BlockHelpers.Settings( context )["GroupGuid"] );

        return Group( context.Data, guid );
    }

    /// <summary>
    /// Gets a person by their guid.
    /// </summary>
    public static JsonObject Person( RockData data, JsonNode guid ) => data.FindPerson( "PersonGuid", BlockHelpers.Text( guid ) );

    /// <summary>
    /// Gets the name a person is called by and their last name.
    /// </summary>
    public static string FullName( JsonObject person ) => $"{CalledName( person )} {person?["LastName"]}";

    /// <summary>
    /// Gets the name a person is called by: their nick name, or their first name when it is blank.
    /// </summary>
    public static string CalledName( JsonObject person )
    {
        return new[] { person?["NickName"], person?["FirstName"] }.Select( BlockHelpers.Text ).FirstOrDefault( n => !string.IsNullOrWhiteSpace( n ) );
    }

    /// <summary>
    /// Gets the members of a group.
    /// </summary>
    public static IEnumerable<JsonObject> Members( JsonObject group ) => Array( group, "Members" ).Select( m => m.AsObject() );

    /// <summary>
    /// Tells whether a member is active.
    /// </summary>
    public static bool IsActive( JsonObject member ) => BlockHelpers.EnumName( member["GroupMemberStatus"], "Inactive", "Active", "Pending" ) == "Active";

    /// <summary>
    /// Gets the active membership of a person in a group, or null.
    /// </summary>
    public static JsonObject ActiveMember( JsonObject group, JsonNode personGuid ) => Members( group ).FirstOrDefault( m => IsActive( m ) && Same( m["PersonGuid"], personGuid ) );

    /// <summary>
    /// Finds a member of any group by the member's guid.
    /// </summary>
    public static (JsonObject Group, JsonObject Member) FindMember( RockData data, string memberGuid )
    {
        foreach ( var group in data.List( "Groups" ) )
        {
            var member = Members( group ).FirstOrDefault( m => Same( m["Guid"], memberGuid ) );

            if ( member != null )
            {
                return (group, member);
            }
        }

        return (null, null);
    }

    /// <summary>
    /// Gets a role of a group by its guid.
    /// </summary>
    public static JsonObject Role( JsonObject group, JsonNode roleGuid ) => Array( group, "Roles" ).FirstOrDefault( r => Same( r["Guid"], roleGuid ) )?.AsObject();

    /// <summary>
    /// Tells whether a member holds a leader role.
    /// </summary>
    public static bool IsLeader( JsonObject group, JsonObject member ) => BlockHelpers.Flag( Role( group, member["GroupRoleGuid"] )?["IsLeader"] );

    /// <summary>
    /// Gets the free places of a group (its <c>GroupCapacity</c> less its active members), or null when it has no capacity.
    /// </summary>
    public static int? AvailableSpots( JsonObject group )
    {
        return group["GroupCapacity"] == null ? null : Math.Max( 0, BlockHelpers.Number( group["GroupCapacity"] ) - Members( group ).Count( IsActive ) );
    }

    /// <summary>
    /// Tells whether the signed-in person is an administrator.
    /// </summary>
    public static bool IsAdministrator( BlockActionContext context )
    {
        var administrators = BlockHelpers.AsGuid( context.Data.Settings["AdministratorGroupGuid"] );

        return context.Person?["SecurityGroupGuids"] is JsonArray groups && groups.Any( g => BlockHelpers.AsGuid( g ) == administrators );
    }

    /// <summary>
    /// Tells whether the signed-in person may see a group's members: an active member or an administrator.
    /// </summary>
    public static bool CanView( BlockActionContext context, JsonObject group )
    {
        return context.Person != null && ( IsAdministrator( context ) || ActiveMember( group, context.Person["PersonGuid"] ) != null );
    }

    /// <summary>
    /// Tells whether the signed-in person may change a group's members: an active leader or an administrator.
    /// </summary>
    public static bool CanEdit( BlockActionContext context, JsonObject group )
    {
        var member = context.Person == null ? null : ActiveMember( group, context.Person["PersonGuid"] );

        return context.Person != null && ( IsAdministrator( context ) || member != null && IsLeader( group, member ) );
    }

    /// <summary>
    /// Gets the people of a person's family (from the seed's <c>Families</c>), the person first; the person alone when they have none.
    /// </summary>
    public static List<JsonObject> Family( RockData data, JsonObject person )
    {
        var family = FamilyOf( data, person );
        var others = family == null ? Enumerable.Empty<JsonObject>() : Array( family, "Members" )
            .Where( m => !Same( m["PersonGuid"], person["PersonGuid"] ) )
            .Select( m => Person( data, m["PersonGuid"] ) )
            .Where( p => p != null );

        return others.Prepend( person ).ToList();
    }

    /// <summary>
    /// Gets the family a person belongs to, or null.
    /// </summary>
    public static JsonObject FamilyOf( RockData data, JsonObject person )
    {
        return data.List( "Families" ).FirstOrDefault( f => Array( f, "Members" ).Any( m => Same( m["PersonGuid"], person["PersonGuid"] ) ) );
    }

    /// <summary>
    /// Gets a schedule (<c>{ Guid, Name, DayOfWeek, Time }</c>, weekly) by its guid.
    /// </summary>
    public static JsonObject Schedule( RockData data, JsonNode guid ) => data.List( "Schedules" ).FirstOrDefault( s => Same( s["Guid"], guid ) );

    /// <summary>
    /// Gets an occurrence of a weekly schedule: 0 is the first on or after today, -1 the one before, 1 the one after.
    /// </summary>
    public static DateTime Occurrence( JsonObject schedule, int index )
    {
        var day = Enum.Parse<DayOfWeek>( ( string ) schedule["DayOfWeek"] );
        var first = DateTime.Today.AddDays( ( ( int ) day - ( int ) DateTime.Today.DayOfWeek + 7 ) % 7 );

        return first.AddDays( 7 * index ).Add( TimeSpan.Parse( ( string ) schedule["Time"] ) );
    }

    /// <summary>
    /// Gets the attendances of a group, giving those seeded by <c>Occurrence</c> their <c>StartDateTime</c>.
    /// </summary>
    public static IEnumerable<JsonObject> Attendances( RockData data, JsonObject group )
    {
        var attendances = Array( group, "Attendances" ).Select( a => a.AsObject() ).ToList();

        foreach ( var attendance in attendances.Where( a => a["StartDateTime"] == null ) )
        {
            attendance["StartDateTime"] = Text( Occurrence( Schedule( data, attendance["ScheduleGuid"] ), BlockHelpers.Number( attendance["Occurrence"] ) ) );
            attendance.Remove( "Occurrence" );
        }

        return attendances;
    }

    /// <summary>
    /// Gets the date and time a request sent (a DateTime or DateTimeOffset) as the clock time it names.
    /// </summary>
    public static DateTime? Date( JsonNode node ) => DateTimeOffset.TryParse( BlockHelpers.Text( node ), out var date ) ? date.DateTime : null;

    /// <summary>
    /// Writes a date and time as the data keeps it (and as the app reads it).
    /// </summary>
    public static string Text( DateTime date ) => date.ToString( "yyyy-MM-dd'T'HH:mm:ss" );

    /// <summary>
    /// Writes a date and time for people.
    /// </summary>
    public static string Display( JsonNode date ) => Date( date )?.ToString( "ddd, MMM d yyyy h:mm tt" );

    /// <summary>
    /// Builds a <c>ListItemViewModel { Value, Text }</c>.
    /// </summary>
    public static JsonObject ListItem( JsonNode value, JsonNode text ) => new() { ["Value"] = BlockHelpers.Text( value ), ["Text"] = BlockHelpers.Text( text ) };

    /// <summary>
    /// Merges a list template: <c>Settings.Template</c> (merged with the fields) with <c>{% Items %}</c> replaced by each
    /// item merged under <paramref name="itemName"/> into its template (<c>Settings.ItemTemplate</c> unless
    /// <paramref name="templateOf"/> names another), or by <c>Settings.EmptyTemplate</c> when there are none.
    /// </summary>
    public static string MergeList( JsonObject settings, JsonObject fields, string itemName, IEnumerable<JsonObject> items, Func<JsonObject, string> templateOf = null )
    {
        var parts = items.Select( item =>
        {
            var itemFields = fields.DeepClone().AsObject();
            itemFields[itemName] = item.DeepClone();

            return BlockHelpers.Merge( BlockHelpers.Text( settings[templateOf?.Invoke( item ) ?? "ItemTemplate"] ), itemFields );
        } ).ToList();
        var content = parts.Count > 0 ? string.Concat( parts ) : BlockHelpers.Merge( BlockHelpers.Text( settings["EmptyTemplate"] ), fields );

        return BlockHelpers.Merge( BlockHelpers.Text( settings["Template"] ) ?? ItemsMarker, fields ).Replace( ItemsMarker, content );
    }
}
