// Stands in for the server side of the CheckIn block (85A9DDF0-D199-4D7B-887C-9AE8B3508444): check-in of the
// signed-in person's family, in the template's mode (Family or Individual), with its attendance records and room
// capacities. Its session talks to these block actions only.
using System.Security;
using System.Text;
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The check-in actions over the data's <c>CheckInTemplates</c> ({ Id, Name, KioskCheckInType, IsSameOptionUsed,
/// AreaIds, SuccessTitle }), <c>CheckInKiosks</c>, <c>CheckInAreas</c>, <c>CheckInAbilityLevels</c>,
/// <c>CheckInGroups</c> ({ Id, Name, AreaId, AbilityLevelId, MinAge, MaxAge, LocationIds }), <c>CheckInLocations</c>
/// ({ Id, Name, Capacity, ScheduleIds }), <c>CheckInSchedules</c>, <c>CheckInFamilies</c> ({ Id, Name, MemberGuids,
/// CanCheckInGuids }) and <c>Attendances</c> ({ Id, SessionGuid, PersonGuid, FamilyId, GroupId, LocationId,
/// ScheduleId, AbilityLevelId, Date, Status: Pending or Confirmed }). A person is known to the app by IdKey.
/// </summary>
public static class CheckInActions
{
    private const string CheckInBlockType = "85A9DDF0-D199-4D7B-887C-9AE8B3508444";

    /// <summary>
    /// The relationship that makes a new person a child of the family (otherwise they may only be checked in by it).
    /// </summary>
    private const string ChildRelationship = "F87DF00F-E86D-4771-A3AE-DBF79B78CF5D";

    /// <summary>
    /// Answers <c>FamilyMembersResponseBag</c> for <c>options</c> (<c>FamilyMembersOptionsBag</c>): the signed-in
    /// person's family (a new one when they have none), its people (children preselected, people with nothing open
    /// unavailable), the template, today's confirmed attendances and the schedules of the kiosk's areas.
    /// </summary>
    [BlockAction( CheckInBlockType, "GetFamilyMembers" )]
    public static IResult GetFamilyMembers( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();

        return WithFamily( context, options["ConfigurationTemplateId"], options["KioskId"], ( template, family ) =>
        {
            var groups = ScopeGroups( context, template, options ).ToList();
            var people = FamilyPeople( context, family );
            var scheduleIds = groups.SelectMany( g => Locations( context, g ) ).SelectMany( l => Ids( l["ScheduleIds"] ) ).ToHashSet();

            return BlockActions.Json( new JsonObject
            {
                ["PrimaryFamily"] = new JsonObject { ["Value"] = family["Id"]?.DeepClone(), ["Text"] = family["Name"]?.DeepClone() },
                ["People"] = new JsonArray( people.Select( p =>
                {
                    var available = Opportunities( context, p, groups )["Groups"].AsArray().Count > 0;

                    return ( JsonNode ) new JsonObject
                    {
                        ["Person"] = new JsonObject
                        {
                            ["Id"] = p["IdKey"]?.DeepClone(),
                            ["NickName"] = ( p["NickName"] ?? p["FirstName"] )?.DeepClone(),
                            ["FullName"] = NotesHelpers.FullName( p ),
                            ["PhotoUrl"] = p["PhotoUrl"]?.DeepClone()
                        },
                        ["IsPreSelected"] = available && Age( p ) < 18,
                        ["IsUnavailable"] = !available
                    };
                } ).ToArray() ),
                ["ConfigurationTemplate"] = new JsonObject { ["KioskCheckInType"] = template["KioskCheckInType"]?.DeepClone(), ["IsSameOptionUsed"] = BlockHelpers.Flag( template["IsSameOptionUsed"] ) },
                ["CurrentlyCheckedInAttendances"] = new JsonArray( Today( context ).Where( a => NotesHelpers.Same( a["Status"], "Confirmed" ) && people.Any( p => NotesHelpers.Same( p["PersonGuid"], a["PersonGuid"] ) ) )
                    .Select( a => ( JsonNode ) AttendanceBag( context, a ) ).ToArray() ),
                ["PossibleSchedules"] = new JsonArray( NotesHelpers.Items( context.Data, "CheckInSchedules" ).Where( s => scheduleIds.Contains( ( string ) s["Id"] ) ).Select( Item ).ToArray() )
            } );
        } );
    }

    /// <summary>
    /// Answers <c>AttendeeOpportunitiesResponseBag</c>: what a person of the family (<c>options.PersonId</c>) may be
    /// checked into: ability levels (under 3s), areas, groups fitting their age, and locations with room left.
    /// </summary>
    [BlockAction( CheckInBlockType, "GetAttendeeOpportunities" )]
    public static IResult GetAttendeeOpportunities( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();

        return WithFamily( context, options["ConfigurationTemplateId"], options["KioskId"], ( template, family ) =>
        {
            var person = FamilyPeople( context, family ).FirstOrDefault( p => NotesHelpers.Same( p["IdKey"], options["PersonId"] ) );

            return person == null
                ? BlockActions.Error( 404, "That person is not in your family." )
                : BlockActions.Json( new JsonObject { ["Opportunities"] = Opportunities( context, person, ScopeGroups( context, template, options ).ToList() ) } );
        } );
    }

    /// <summary>
    /// Records the attendances of <c>options.Requests</c> (<c>SaveAttendanceOptionsBag</c>) for the session, pending or
    /// confirmed: each person must be of the family and each selection valid with room left; a person's earlier
    /// check-in for the same schedule today is replaced. Answers <c>SaveAttendanceResponseBag</c>.
    /// </summary>
    [BlockAction( CheckInBlockType, "SaveAttendance" )]
    public static IResult SaveAttendance( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();
        var session = options["Session"] as JsonObject ?? new JsonObject();

        return WithFamily( context, options["TemplateId"], options["KioskId"], ( template, family ) =>
        {
            var people = FamilyPeople( context, family );
            var attendances = NotesHelpers.Store( context.Data, "Attendances" );
            var added = new List<JsonObject>();

            if ( BlockHelpers.AsGuid( session["Guid"] ) == null || !NotesHelpers.Same( session["FamilyId"], family["Id"] ) )
            {
                return NotesHelpers.Invalid( "The check-in session is not valid." );
            }

            foreach ( var request in ( options["Requests"] as JsonArray ?? new JsonArray() ).Select( r => r.AsObject() ) )
            {
                var person = people.FirstOrDefault( p => NotesHelpers.Same( p["IdKey"], request["PersonId"] ) );
                var selection = request["Selection"] as JsonObject ?? new JsonObject();
                var opportunities = person == null ? null : Opportunities( context, person, ScopeGroups( context, template, new JsonObject() ).ToList(), added );
                var group = opportunities?["Groups"].AsArray().FirstOrDefault( g => NotesHelpers.Same( g["Id"], selection["Group"]?["Id"] ) && NotesHelpers.Same( g["AreaId"], selection["Area"]?["Id"] ) );
                var location = opportunities?["Locations"].AsArray().FirstOrDefault( l => NotesHelpers.Same( l["Id"], selection["Location"]?["Id"] ) && group?["LocationIds"].AsArray().Any( i => NotesHelpers.Same( i, l["Id"] ) ) == true );

                if ( person == null || group == null || location == null )
                {
                    return NotesHelpers.Invalid( "That check-in choice is not valid." );
                }

                if ( group["AbilityLevelId"] != null && !NotesHelpers.Same( group["AbilityLevelId"], selection["AbilityLevel"]?["Id"] ) )
                {
                    return NotesHelpers.Invalid( $"{group["Name"]} is for another ability level." );
                }

                if ( !Ids( location["ScheduleIds"] ).Contains( BlockHelpers.Text( selection["Schedule"]?["Id"] ) ) )
                {
                    return NotesHelpers.Invalid( $"{location["Name"]} is full or closed at that time." );
                }

                added.Add( new JsonObject
                {
                    ["SessionGuid"] = session["Guid"]?.DeepClone(),
                    ["PersonGuid"] = person["PersonGuid"]?.DeepClone(),
                    ["FamilyId"] = family["Id"]?.DeepClone(),
                    ["KioskId"] = options["KioskId"]?.DeepClone(),
                    ["GroupId"] = group["Id"]?.DeepClone(),
                    ["LocationId"] = location["Id"]?.DeepClone(),
                    ["ScheduleId"] = selection["Schedule"]["Id"]?.DeepClone(),
                    ["AbilityLevelId"] = selection["AbilityLevel"]?["Id"]?.DeepClone(),
                    ["Date"] = NotesHelpers.DateText( DateTime.Today ),
                    ["Status"] = BlockHelpers.Flag( session["IsPending"] ) ? "Pending" : "Confirmed"
                } );
            }

            if ( added.Count == 0 )
            {
                return NotesHelpers.Invalid( "Choose someone to check in." );
            }

            foreach ( var attendance in added )
            {
                foreach ( var earlier in Today( context ).Where( a => NotesHelpers.Same( a["PersonGuid"], attendance["PersonGuid"] ) && NotesHelpers.Same( a["ScheduleId"], attendance["ScheduleId"] ) ) )
                {
                    attendances.Remove( earlier );
                }

                attendance["Id"] = $"att{NotesHelpers.Items( context.Data, "Attendances" ).Select( a => BlockHelpers.Number( ( ( string ) a["Id"] )?[3..] ) ).DefaultIfEmpty( 0 ).Max() + 1}";
                attendances.Add( attendance );
            }

            return Recorded( context, template, added, !BlockHelpers.Flag( session["IsPending"] ) );
        } );
    }

    /// <summary>
    /// Confirms the pending attendances of the session <c>options.SessionGuid</c>; answers
    /// <c>ConfirmAttendanceResponseBag</c> with all of the session's attendances and the success screen.
    /// </summary>
    [BlockAction( CheckInBlockType, "ConfirmAttendance" )]
    public static IResult ConfirmAttendance( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();

        return WithFamily( context, options["TemplateId"], options["KioskId"], ( template, family ) =>
        {
            var session = Today( context ).Where( a => NotesHelpers.Same( a["SessionGuid"], options["SessionGuid"] ) && NotesHelpers.Same( a["FamilyId"], family["Id"] ) ).ToList();

            if ( !session.Any( a => NotesHelpers.Same( a["Status"], "Pending" ) ) )
            {
                return BlockActions.Error( 404, "There is nothing to confirm in this check-in." );
            }

            session.ForEach( a => a["Status"] = "Confirmed" );

            return Recorded( context, template, session, true );
        } );
    }

    /// <summary>
    /// Changes the family from <c>options</c> (<c>SaveFamilyOptionsBag</c>): renames it, adds each new person (empty
    /// Id; nick name and last name required) as a child or as someone it may check in, changes the valid properties
    /// of its people and removes <c>RemovedPersonIds</c> (never the signed-in person).
    /// </summary>
    [BlockAction( CheckInBlockType, "SaveFamily" )]
    public static IResult SaveFamily( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();

        return WithFamily( context, options["TemplateId"], options["KioskId"], ( template, family ) =>
        {
            var familyBox = options["Family"] as JsonObject;
            var boxes = ( options["People"] as JsonArray ?? new JsonArray() ).Select( b => b.AsObject() ).ToList();

            if ( familyBox != null && !NotesHelpers.Same( familyBox["Bag"]?["Id"], family["Id"] ) )
            {
                return BlockActions.Error( 403, "You may only change your own family." );
            }

            foreach ( var box in boxes )
            {
                var bag = box["Bag"] as JsonObject ?? new JsonObject();
                var isNew = string.IsNullOrEmpty( BlockHelpers.Text( bag["Id"] ) );

                if ( isNew && ( string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["NickName"] ) ) || string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["LastName"] ) ) ) )
                {
                    return NotesHelpers.Invalid( "A first and last name are required." );
                }

                if ( !isNew && !FamilyPeople( context, family ).Any( p => NotesHelpers.Same( p["IdKey"], bag["Id"] ) ) )
                {
                    return BlockActions.Error( 404, "That person is not in your family." );
                }
            }

            if ( IsValid( familyBox, "familyName" ) && !string.IsNullOrWhiteSpace( BlockHelpers.Text( familyBox["Bag"]["FamilyName"] ) ) )
            {
                family["Name"] = familyBox["Bag"]["FamilyName"].DeepClone();
            }

            foreach ( var box in boxes )
            {
                var bag = box["Bag"].AsObject();
                var person = context.Data.FindPerson( "IdKey", BlockHelpers.Text( bag["Id"] ) );

                if ( person == null )
                {
                    person = context.Data.CreatePerson( new JsonObject { ["FirstName"] = bag["NickName"]?.DeepClone(), ["CampusGuid"] = context.Person["CampusGuid"]?.DeepClone() } );
                    var list = NotesHelpers.Same( bag["RelationshipToAdult"]?["Value"], ChildRelationship ) || BlockHelpers.Flag( bag["IsAdult"] ) ? "MemberGuids" : "CanCheckInGuids";
                    ( family[list] ??= new JsonArray() ).AsArray().Add( person["PersonGuid"]?.DeepClone() );
                }

                foreach ( var key in new[] { "NickName", "LastName" }.Where( k => IsValid( box, k ) ) )
                {
                    person[key] = bag[key]?.DeepClone();
                }

                if ( IsValid( box, "BirthDate" ) )
                {
                    person["BirthDate"] = BlockHelpers.Date( bag["BirthDate"] );
                }
            }

            foreach ( var removed in options["RemovedPersonIds"] as JsonArray ?? new JsonArray() )
            {
                var person = context.Data.FindPerson( "IdKey", BlockHelpers.Text( removed ) );

                foreach ( var list in new[] { family["MemberGuids"], family["CanCheckInGuids"] }.OfType<JsonArray>().Where( l => person != null && person != context.Person ) )
                {
                    list.Remove( list.FirstOrDefault( g => NotesHelpers.Same( g, person["PersonGuid"] ) ) );
                }
            }

            return BlockActions.Json( new JsonObject() );
        } );
    }

    /// <summary>
    /// Runs a check-in action for the signed-in person's family after checking the template and kiosk.
    /// </summary>
    private static IResult WithFamily( BlockActionContext context, JsonNode templateId, JsonNode kioskId, Func<JsonObject, JsonObject, IResult> action )
    {
        var template = NotesHelpers.Find( context.Data, "CheckInTemplates", templateId, "Id" );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( template == null || NotesHelpers.Find( context.Data, "CheckInKiosks", kioskId, "Id" ) == null )
        {
            return NotesHelpers.Invalid( "The check-in configuration or kiosk was not found." );
        }

        var family = NotesHelpers.Items( context.Data, "CheckInFamilies" ).FirstOrDefault( f => Ids( f["MemberGuids"] ).Contains( ( string ) context.Person["PersonGuid"], StringComparer.OrdinalIgnoreCase ) );

        if ( family == null )
        {
            family = new JsonObject
            {
                ["Id"] = $"f{NotesHelpers.Items( context.Data, "CheckInFamilies" ).Count() + 1}",
                ["Name"] = $"{context.Person["LastName"]} Family",
                ["MemberGuids"] = new JsonArray( context.Person["PersonGuid"]?.DeepClone() )
            };
            NotesHelpers.Store( context.Data, "CheckInFamilies" ).Add( family );
        }

        return action( template, family );
    }

    /// <summary>
    /// Gets the family's people: its members, then those it may check in.
    /// </summary>
    private static List<JsonObject> FamilyPeople( BlockActionContext context, JsonObject family )
    {
        return Ids( family["MemberGuids"] ).Concat( Ids( family["CanCheckInGuids"] ) ).Select( g => NotesHelpers.Person( context.Data, g ) ).Where( p => p != null ).ToList();
    }

    /// <summary>
    /// Gets the groups of the areas asked for (<c>AreaIds</c>, else the template's), their locations limited to
    /// <c>LocationIds</c> when given.
    /// </summary>
    private static IEnumerable<JsonObject> ScopeGroups( BlockActionContext context, JsonObject template, JsonObject options )
    {
        var areaIds = Ids( options["AreaIds"] ).ToList();
        var locationIds = Ids( options["LocationIds"] ).ToList();

        areaIds = areaIds.Count > 0 ? areaIds : Ids( template["AreaIds"] ).ToList();

        return NotesHelpers.Items( context.Data, "CheckInGroups" ).Where( g => areaIds.Contains( ( string ) g["AreaId"] ) ).Select( g =>
        {
            var group = g.DeepClone().AsObject();
            group["LocationIds"] = new JsonArray( Ids( g["LocationIds"] ).Where( l => locationIds.Count == 0 || locationIds.Contains( l ) ).Select( l => ( JsonNode ) l ).ToArray() );

            return group;
        } );
    }

    /// <summary>
    /// Builds the <c>OpportunityCollectionBag</c> of a person: the groups that fit their age (ability-level groups
    /// for under 3s only) with the locations and schedules that still have room for them, counting the
    /// attendances of today and those about to be added.
    /// </summary>
    private static JsonObject Opportunities( BlockActionContext context, JsonObject person, List<JsonObject> groups, List<JsonObject> adding = null )
    {
        var age = Age( person );
        var booked = Today( context ).Concat( adding ?? new List<JsonObject>() ).Where( a => !NotesHelpers.Same( a["PersonGuid"], person["PersonGuid"] ) ).ToList();
        var locations = NotesHelpers.Items( context.Data, "CheckInLocations" ).Select( l =>
        {
            var open = Ids( l["ScheduleIds"] ).Where( s => booked.Count( a => NotesHelpers.Same( a["LocationId"], l["Id"] ) && NotesHelpers.Same( a["ScheduleId"], s ) ) < BlockHelpers.Number( l["Capacity"] ) );

            return new JsonObject { ["Id"] = l["Id"]?.DeepClone(), ["Name"] = l["Name"]?.DeepClone(), ["ScheduleIds"] = new JsonArray( open.Select( s => ( JsonNode ) s ).ToArray() ) };
        } ).Where( l => l["ScheduleIds"].AsArray().Count > 0 ).ToList();
        var fitting = groups
            .Where( g => ( g["MinAge"] == null || age >= BlockHelpers.Number( g["MinAge"] ) ) && ( g["MaxAge"] == null || age <= BlockHelpers.Number( g["MaxAge"] ) ) && ( g["AbilityLevelId"] == null || age < 3 ) )
            .Select( g =>
            {
                var group = g.DeepClone().AsObject();
                group["LocationIds"] = new JsonArray( Ids( g["LocationIds"] ).Where( i => locations.Any( l => NotesHelpers.Same( l["Id"], i ) ) ).Select( i => ( JsonNode ) i ).ToArray() );

                return group;
            } )
            .Where( g => g["LocationIds"].AsArray().Count > 0 ).ToList();
        var usedLocations = locations.Where( l => fitting.Any( g => Ids( g["LocationIds"] ).Contains( ( string ) l["Id"] ) ) ).ToList();
        var scheduleIds = usedLocations.SelectMany( l => Ids( l["ScheduleIds"] ) ).ToHashSet();

        return new JsonObject
        {
            ["AbilityLevels"] = new JsonArray( ( age < 3 ? NotesHelpers.Items( context.Data, "CheckInAbilityLevels" ) : Enumerable.Empty<JsonObject>() )
                .Select( a => ( JsonNode ) new JsonObject { ["Id"] = a["Id"]?.DeepClone(), ["Name"] = a["Name"]?.DeepClone(), ["IsDisabled"] = false } ).ToArray() ),
            ["Areas"] = new JsonArray( NotesHelpers.Items( context.Data, "CheckInAreas" ).Where( a => fitting.Any( g => NotesHelpers.Same( g["AreaId"], a["Id"] ) ) ).Select( Item ).ToArray() ),
            ["Groups"] = new JsonArray( fitting.Select( g => ( JsonNode ) new JsonObject
            {
                ["Id"] = g["Id"]?.DeepClone(),
                ["Name"] = g["Name"]?.DeepClone(),
                ["AbilityLevelId"] = g["AbilityLevelId"]?.DeepClone(),
                ["AreaId"] = g["AreaId"]?.DeepClone(),
                ["LocationIds"] = g["LocationIds"]?.DeepClone()
            } ).ToArray() ),
            ["Locations"] = new JsonArray( usedLocations.Select( l => ( JsonNode ) l ).ToArray() ),
            ["Schedules"] = new JsonArray( NotesHelpers.Items( context.Data, "CheckInSchedules" ).Where( s => scheduleIds.Contains( ( string ) s["Id"] ) ).Select( Item ).ToArray() )
        };
    }

    /// <summary>
    /// Answers the recorded attendances (<c>{ Attendances: [RecordedAttendanceBag], Template }</c>); once they are
    /// confirmed, the template is the success screen listing them.
    /// </summary>
    private static IResult Recorded( BlockActionContext context, JsonObject template, List<JsonObject> attendances, bool confirmed )
    {
        var screen = new StringBuilder( $"<StackLayout Spacing=\"8\" Padding=\"16\"><Label Text=\"{SecurityElement.Escape( ( string ) template["SuccessTitle"] ?? "Checked in" )}\" FontSize=\"24\" />" );

        foreach ( var bag in attendances.Select( a => AttendanceBag( context, a ) ) )
        {
            screen.Append( $"<Label Text=\"{SecurityElement.Escape( $"{bag["PersonName"]}: {bag["GroupName"]}, {bag["LocationName"]}, {bag["ScheduleName"]}" )}\" />" );
        }

        return BlockActions.Json( new JsonObject
        {
            ["Attendances"] = new JsonArray( attendances.Select( a => ( JsonNode ) new JsonObject { ["Attendance"] = AttendanceBag( context, a ) } ).ToArray() ),
            ["Template"] = confirmed ? screen.Append( "</StackLayout>" ).ToString() : null
        } );
    }

    /// <summary>
    /// Builds the <c>AttendanceBag</c> of an attendance: its Id, with the names of who, where and when.
    /// </summary>
    private static JsonObject AttendanceBag( BlockActionContext context, JsonObject attendance ) => new()
    {
        ["Id"] = attendance["Id"]?.DeepClone(),
        ["PersonName"] = NotesHelpers.FullName( NotesHelpers.Person( context.Data, attendance["PersonGuid"] ) ),
        ["GroupName"] = NotesHelpers.Find( context.Data, "CheckInGroups", attendance["GroupId"], "Id" )?["Name"]?.DeepClone(),
        ["LocationName"] = NotesHelpers.Find( context.Data, "CheckInLocations", attendance["LocationId"], "Id" )?["Name"]?.DeepClone(),
        ["ScheduleName"] = NotesHelpers.Find( context.Data, "CheckInSchedules", attendance["ScheduleId"], "Id" )?["Name"]?.DeepClone(),
        ["Status"] = attendance["Status"]?.DeepClone()
    };

    /// <summary>
    /// Gets today's attendances.
    /// </summary>
    private static IEnumerable<JsonObject> Today( BlockActionContext context ) => NotesHelpers.Items( context.Data, "Attendances" ).Where( a => NotesHelpers.Date( a["Date"] )?.Date == DateTime.Today );

    /// <summary>
    /// Gets the age of a person in years (a person without a birth date counts as an adult).
    /// </summary>
    private static int Age( JsonObject person ) => BlockHelpers.Age( person["BirthDate"] ) ?? 18;

    /// <summary>
    /// Gets the texts of a JSON list of ids.
    /// </summary>
    private static IEnumerable<string> Ids( JsonNode list ) => ( list as JsonArray ?? new JsonArray() ).Select( BlockHelpers.Text ).Where( i => i != null );

    /// <summary>
    /// Builds a <c>CheckInItemBag</c> { Id, Name }.
    /// </summary>
    private static JsonNode Item( JsonObject item ) => new JsonObject { ["Id"] = item["Id"]?.DeepClone(), ["Name"] = item["Name"]?.DeepClone() };

    /// <summary>
    /// Tells whether a <c>ValidPropertiesBox</c> lists a property as valid (names compared without regard to case).
    /// </summary>
    private static bool IsValid( JsonObject box, string property ) => box?["ValidProperties"] is JsonArray valid && valid.Any( v => NotesHelpers.Same( v, property ) );

    /// <summary>
    /// Gets the locations of a group.
    /// </summary>
    private static IEnumerable<JsonObject> Locations( BlockActionContext context, JsonObject group ) => Ids( group["LocationIds"] ).Select( i => NotesHelpers.Find( context.Data, "CheckInLocations", i, "Id" ) ).Where( l => l != null );
}
