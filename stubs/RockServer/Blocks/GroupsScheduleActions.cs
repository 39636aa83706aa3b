// Stands in for the server side of the serving-schedule blocks: GroupScheduleToolbox (E00F3C6D-D007-4408-8A41-AD2A6AB29D6E),
// GroupScheduleSignUp (CA27CB14-22FD-4DE6-9C3B-0EAA0AA84708), GroupSchedulePreference (F6D0A258-F97E-4561-B881-ACBF985F89DC)
// and GroupScheduleUnavailability (AEFF246D-A514-4D46-801E-D717E1D1D209).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions over serving schedules: a scheduling group (<c>IsSchedulingEnabled</c>) has <c>Locations</c>
/// <c>{ Guid, Name, Order, Schedules: [{ ScheduleGuid, DesiredCapacity, MaximumCapacity }] }</c>; a member keeps its
/// preferences (<c>ScheduleTemplateGuid</c>, <c>ScheduleReminderOffset</c>, <c>ScheduleStartDate</c>, <c>Assignments</c>);
/// a person keeps their <c>ScheduleExclusions</c> (blackout dates).
/// </summary>
public static class GroupsScheduleActions
{
    private const string ToolboxBlockType = "E00F3C6D-D007-4408-8A41-AD2A6AB29D6E";

    private const string SignUpBlockType = "CA27CB14-22FD-4DE6-9C3B-0EAA0AA84708";

    private const string PreferenceBlockType = "F6D0A258-F97E-4561-B881-ACBF985F89DC";

    private const string UnavailabilityBlockType = "AEFF246D-A514-4D46-801E-D717E1D1D209";

    /// <summary>
    /// Answers the signed-in person's serving times from today on, each shown by <c>Settings.{Status}Template</c>
    /// (<c>GetContentViewModel { Content }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ToolboxBlockType, "GetContent" )]
    public static IResult GetToolboxContent( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var items = context.Data.List( "Groups" )
            .SelectMany( g => GroupsData.Attendances( context.Data, g ).Select( a => (Group: g, Attendance: a) ) )
            .Where( x => GroupsData.Same( x.Attendance["PersonGuid"], context.Person["PersonGuid"] ) && x.Attendance["Status"] != null && GroupsData.Date( x.Attendance["StartDateTime"] ) >= DateTime.Today )
            .OrderBy( x => GroupsData.Date( x.Attendance["StartDateTime"] ) )
            .Select( x => AttendanceFields( context, x.Group, x.Attendance ) );
        var content = GroupsData.MergeList( BlockHelpers.Settings( context ), BlockHelpers.MergeFields( context ), "Item", items, i => $"{i["Status"]}Template" );

        return BlockActions.Json( new JsonObject { ["Content"] = content } );
    }

    /// <summary>
    /// Answers the decline sheet of <c>AttendanceGuid</c> (<c>GetConfirmDeclineViewModel</c>): <c>Settings.DeclineTemplate</c>,
    /// the block's decline reasons and whether one is required.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ToolboxBlockType, "GetConfirmDeclineContent" )]
    public static IResult GetConfirmDeclineContent( BlockActionContext context )
    {
        return ChangeAttendance( context, ( group, attendance ) =>
        {
            var fields = BlockHelpers.MergeFields( context );
            fields["Item"] = AttendanceFields( context, group, attendance );
            var reasons = DeclineReasons( context ).Select( r => ( JsonNode ) new JsonObject
            {
                ["Guid"] = r["Value"]?.DeepClone(),
                ["DefinedTypeGuid"] = Guid.Empty,
                ["Value"] = r["Text"]?.DeepClone(),
                ["Description"] = string.Empty,
                ["Attributes"] = new JsonObject()
            } );

            return BlockActions.Json( new JsonObject
            {
                ["Content"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["DeclineTemplate"] ), fields ),
                ["DeclineReasons"] = new JsonArray( reasons.ToArray() ),
                ["DeclineReasonRequired"] = BlockHelpers.Flag( BlockHelpers.Settings( context )["DeclineReasonRequired"] )
            } );
        } );
    }

    /// <summary>
    /// Confirms the serving time <c>AttendanceGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ToolboxBlockType, "ConfirmAttend" )]
    public static IResult ConfirmAttend( BlockActionContext context ) => SetStatus( context, "Confirmed", null );

    /// <summary>
    /// Sets the serving time <c>AttendanceGuid</c> back to pending.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ToolboxBlockType, "SetPending" )]
    public static IResult SetPending( BlockActionContext context ) => SetStatus( context, "Pending", null );

    /// <summary>
    /// Declines the serving time <c>AttendanceGuid</c> with <c>DeclineReasonGuid</c>, one of the block's reasons
    /// (required when <c>Settings.DeclineReasonRequired</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ToolboxBlockType, "DeclineAttend" )]
    public static IResult DeclineAttend( BlockActionContext context )
    {
        var reason = context.Body["DeclineReasonGuid"];

        if ( BlockHelpers.AsGuid( reason ) == null && BlockHelpers.Flag( BlockHelpers.Settings( context )["DeclineReasonRequired"] ) )
        {
            return BlockActions.Error( 400, "A decline reason is required." );
        }

        if ( BlockHelpers.AsGuid( reason ) != null && !DeclineReasons( context ).Any( r => GroupsData.Same( r["Value"], reason ) ) )
        {
            return BlockActions.Error( 400, "The decline reason is not known." );
        }

        return SetStatus( context, "Declined", BlockHelpers.Text( reason ) );
    }

    /// <summary>
    /// Answers the landing list of the person's scheduling groups (<c>GetLandingPageContentViewModel</c>), to be skipped when there is one.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "GetLandingContent" )]
    [BlockAction( PreferenceBlockType, "GetLandingContent" )]
    public static IResult GetLandingContent( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var groups = SchedulingGroups( context ).ToList();
        var items = groups.Select( g => new JsonObject { ["Guid"] = g["Guid"]?.DeepClone(), ["Name"] = g["Name"]?.DeepClone() } );

        return BlockActions.Json( new JsonObject
        {
            ["Content"] = GroupsData.MergeList( BlockHelpers.Settings( context ), BlockHelpers.MergeFields( context ), "Group", items ),
            ["SkipPage"] = groups.Count == 1,
            ["GroupGuid"] = groups.Count == 1 ? groups[0]["Guid"]?.DeepClone() : null,
            ["GroupName"] = groups.Count == 1 ? groups[0]["Name"]?.DeepClone() : null
        } );
    }

    /// <summary>
    /// Answers the open serving times of <c>GroupGuid</c> in the weeks <c>StartWeekIndex</c> to <c>EndWeekIndex</c>
    /// (<c>GroupScheduleSignUpResponseBag</c>), leaving out those the person has or cannot take.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "GetScheduleSignUpData" )]
    public static IResult GetScheduleSignUpData( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var end = Math.Min( BlockHelpers.Number( context.Body["EndWeekIndex"] ), FutureWeeks( context ) );
            var schedules = OpenTimes( context, group, BlockHelpers.Number( context.Body["StartWeekIndex"] ), end ).Select( o => ( JsonNode ) new JsonObject
            {
                ["ScheduleGuid"] = o.Schedule["Guid"]?.DeepClone(),
                ["ScheduledDateTime"] = GroupsData.Text( o.Date ),
                ["Locations"] = new JsonArray( Locations( group, o.Schedule["Guid"] ).Select( l =>
                {
                    var slot = Slot( l, o.Schedule["Guid"] );
                    var scheduled = Scheduled( context, group, o.Schedule["Guid"], o.Date ).Count( a => GroupsData.Same( a["LocationGuid"], l["Guid"] ) );

                    return ( JsonNode ) new JsonObject
                    {
                        ["LocationGuid"] = l["Guid"]?.DeepClone(),
                        ["LocationName"] = l["Name"]?.DeepClone(),
                        ["LocationOrder"] = BlockHelpers.Number( l["Order"] ),
                        ["MaximumCapacity"] = BlockHelpers.Number( slot["MaximumCapacity"] ),
                        ["ScheduledAtLocation"] = scheduled,
                        ["PeopleNeeded"] = Math.Max( 0, BlockHelpers.Number( slot["DesiredCapacity"] ) - scheduled )
                    };
                } ).ToArray() ),
                ["ScheduledWithoutLocation"] = Scheduled( context, group, o.Schedule["Guid"], o.Date ).Count( a => BlockHelpers.AsGuid( a["LocationGuid"] ) == null )
            } );

            return BlockActions.Json( new JsonObject { ["GroupName"] = group["Name"]?.DeepClone(), ["Schedules"] = new JsonArray( schedules.ToArray() ) } );
        } );
    }

    /// <summary>
    /// Signs the person up for the serving time <c>Schedule</c> (<c>ScheduleSignUpRequestBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "SaveSignUpSchedule" )]
    [BlockAction( SignUpBlockType, "SaveSchedule" )]
    public static IResult SaveSignUpSchedule( BlockActionContext context )
    {
        var request = context.Body["Schedule"] as JsonObject ?? new JsonObject();

        return WithMembership( context, RequestGroup( context, request ), ( group, member ) =>
        {
            var schedule = GroupsData.Schedule( context.Data, request["ScheduleGuid"] );
            var date = GroupsData.Date( request["ScheduledDateTime"] ) ?? DateTime.MinValue;
            var location = Locations( group, request["ScheduleGuid"] ).FirstOrDefault( l => GroupsData.Same( l["Guid"], request["LocationGuid"] ) );
            var scheduled = Scheduled( context, group, request["ScheduleGuid"], date );
            var error = schedule == null || !Locations( group, schedule["Guid"] ).Any() ? "This group does not serve at that time."
                : date <= DateTime.Now || date.DayOfWeek.ToString() != ( string ) schedule["DayOfWeek"] || date.TimeOfDay != TimeSpan.Parse( ( string ) schedule["Time"] ) ? "That is not an upcoming time of this schedule."
                : BlockHelpers.AsGuid( request["LocationGuid"] ) != null && location == null ? "The location does not host this schedule."
                : scheduled.Any( a => GroupsData.Same( a["PersonGuid"], context.Person["PersonGuid"] ) ) ? "You are already scheduled for this time."
                : IsExcluded( context.Person, group, date ) ? "You are unavailable on this date."
                : location != null ? ( IsFull( location, schedule["Guid"], scheduled.Count( a => GroupsData.Same( a["LocationGuid"], location["Guid"] ) ) ) ? "This location is full at that time." : null )
                : IsTimeFull( group, schedule["Guid"], scheduled ) ? "This time is full." : null;

            if ( error != null )
            {
                return BlockActions.Error( 400, error );
            }

            GroupsData.Array( group, "Attendances" ).Add( new JsonObject
            {
                ["Guid"] = Guid.NewGuid().ToString(),
                ["PersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["ScheduleGuid"] = schedule["Guid"]?.DeepClone(),
                ["LocationGuid"] = location?["Guid"]?.DeepClone(),
                ["StartDateTime"] = GroupsData.Text( date ),
                ["Status"] = "Confirmed"
            } );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Takes the person off the serving time <c>Schedule</c> (<c>ScheduleSignUpRequestBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "DeleteSignUpSchedule" )]
    [BlockAction( SignUpBlockType, "DeleteSchedule" )]
    public static IResult DeleteSignUpSchedule( BlockActionContext context )
    {
        var request = context.Body["Schedule"] as JsonObject ?? new JsonObject();

        return WithMembership( context, RequestGroup( context, request ), ( group, member ) =>
        {
            var attendance = Scheduled( context, group, request["ScheduleGuid"], GroupsData.Date( request["ScheduledDateTime"] ) ?? DateTime.MinValue )
                .FirstOrDefault( a => GroupsData.Same( a["PersonGuid"], context.Person["PersonGuid"] ) );

            if ( attendance == null )
            {
                return BlockActions.Error( 400, "You are not scheduled for this time." );
            }

            GroupsData.Array( group, "Attendances" ).Remove( attendance );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Answers the open serving times of <c>GroupGuid</c> for the block's weeks, for servers before 1.15.2 (<c>PersonScheduleSignUpData</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "GetAvailableScheduleData" )]
    public static IResult GetAvailableScheduleData( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var signUps = OpenTimes( context, group, 0, FutureWeeks( context ) ).Select( o => ( JsonNode ) new JsonObject
            {
                ["ScheduleGuid"] = o.Schedule["Guid"]?.DeepClone(),
                ["ScheduledDateTime"] = GroupsData.Text( o.Date ),
                ["LocationGuid"] = null
            } );

            return BlockActions.Json( new JsonObject { ["GroupName"] = group["Name"]?.DeepClone(), ["PersonScheduleSignups"] = new JsonArray( signUps.ToArray() ) } );
        } );
    }

    /// <summary>
    /// Answers the locations of <c>GroupGuid</c> that host <c>ScheduleGuid</c> (<c>List&lt;ListItemViewModel&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SignUpBlockType, "GetGroupScheduleAssignmentLocations" )]
    [BlockAction( PreferenceBlockType, "GetGroupScheduleAssignmentLocations" )]
    public static IResult GetGroupScheduleAssignmentLocations( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) => BlockActions.Json( new JsonArray( Locations( group, context.Body["ScheduleGuid"] )
            .Select( l => ( JsonNode ) GroupsData.ListItem( l["Guid"], l["Name"] ) ).ToArray() ) ) );
    }

    /// <summary>
    /// Answers the person's preferences in <c>GroupGuid</c> (<c>GetPreferencePageContentViewModel</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PreferenceBlockType, "GetPreferencesContent" )]
    public static IResult GetPreferencesContent( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var assignments = GroupsData.Array( member, "Assignments" ).Select( a =>
            {
                var location = GroupsData.Array( group, "Locations" ).FirstOrDefault( l => GroupsData.Same( l["Guid"], a["LocationGuid"] ) );

                return ( JsonNode ) new JsonObject
                {
                    ["ScheduleListItem"] = GroupsData.ListItem( a["ScheduleGuid"], GroupsData.Schedule( context.Data, a["ScheduleGuid"] )?["Name"] ),
                    ["LocationListItem"] = location == null ? GroupsData.ListItem( string.Empty, "No Location Preference" ) : GroupsData.ListItem( location["Guid"], location["Name"] )
                };
            } );

            return BlockActions.Json( new JsonObject
            {
                ["SelectedOffset"] = member["ScheduleReminderOffset"]?.DeepClone() ?? 2,
                ["SelectedSchedule"] = member["ScheduleTemplateGuid"]?.DeepClone() ?? Guid.Empty.ToString(),
                ["SelectedStartDate"] = member["ScheduleStartDate"]?.DeepClone(),
                ["ListItems"] = new JsonArray( context.Data.List( "ScheduleTemplates" ).Select( t => ( JsonNode ) GroupsData.ListItem( t["Guid"], t["Name"] ) ).ToArray() ),
                ["AssignmentScheduleAndLocations"] = new JsonArray( assignments.ToArray() )
            } );
        } );
    }

    /// <summary>
    /// Saves the person's schedule template (<c>ScheduleTemplateGuid</c>), <c>StartDate</c> and reminder days
    /// (<c>ReminderOffset</c>, 0 to 14) in <c>GroupGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PreferenceBlockType, "SaveGroupMemberSchedule" )]
    public static IResult SaveGroupMemberSchedule( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var template = BlockHelpers.AsGuid( context.Body["ScheduleTemplateGuid"] );
            var offset = context.Body["ReminderOffset"] == null ? ( int? ) null : BlockHelpers.Number( context.Body["ReminderOffset"] );

            if ( template != null && !context.Data.List( "ScheduleTemplates" ).Any( t => BlockHelpers.AsGuid( t["Guid"] ) == template ) )
            {
                return BlockActions.Error( 400, "The schedule is not known." );
            }

            if ( offset is < 0 or > 14 )
            {
                return BlockActions.Error( 400, "Reminders are sent 0 to 14 days before." );
            }

            member["ScheduleTemplateGuid"] = template?.ToString();
            member["ScheduleReminderOffset"] = offset;
            member["ScheduleStartDate"] = BlockHelpers.Date( context.Body["StartDate"] );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Answers the schedules <c>GroupGuid</c> serves at (<c>List&lt;ListItemViewModel&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PreferenceBlockType, "GetSpecificAssignmentSchedules" )]
    public static IResult GetSpecificAssignmentSchedules( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) => BlockActions.Json( new JsonArray( ScheduleGuids( group )
            .Select( g => GroupsData.Schedule( context.Data, g ) ).Where( s => s != null )
            .Select( s => ( JsonNode ) GroupsData.ListItem( s["Guid"], s["Name"] ) ).ToArray() ) ) );
    }

    /// <summary>
    /// Adds the assignment preference <c>ScheduleGuid</c> (at <c>LocationGuid</c>, or anywhere) in <c>GroupGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PreferenceBlockType, "SaveSpecificAssignmentSchedule" )]
    public static IResult SaveSpecificAssignmentSchedule( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var schedule = context.Body["ScheduleGuid"];
            var location = BlockHelpers.AsGuid( context.Body["LocationGuid"] ) is Guid l && l != Guid.Empty ? l.ToString() : null;
            var error = !ScheduleGuids( group ).Any( g => GroupsData.Same( schedule, g ) ) ? "This group does not serve at that time."
                : location != null && !Locations( group, schedule ).Any( x => GroupsData.Same( x["Guid"], location ) ) ? "The location does not host this schedule."
                : Assignment( member, schedule, location ) != null ? "You already have this preference." : null;

            if ( error != null )
            {
                return BlockActions.Error( 400, error );
            }

            GroupsData.Array( member, "Assignments" ).Add( new JsonObject { ["ScheduleGuid"] = BlockHelpers.Text( schedule ), ["LocationGuid"] = location } );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Removes the assignment preference <c>ScheduleGuid</c> / <c>LocationGuid</c> in <c>GroupGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PreferenceBlockType, "DeleteSpecificAssignmentSchedule" )]
    public static IResult DeleteSpecificAssignmentSchedule( BlockActionContext context )
    {
        return WithMembership( context, GroupsData.Group( context ), ( group, member ) =>
        {
            var location = BlockHelpers.AsGuid( context.Body["LocationGuid"] ) is Guid l && l != Guid.Empty ? l.ToString() : null;
            var assignment = Assignment( member, context.Body["ScheduleGuid"], location );

            if ( assignment == null )
            {
                return BlockActions.Error( 400, "You have no such preference." );
            }

            GroupsData.Array( member, "Assignments" ).Remove( assignment );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Answers the blackout dates of the signed-in person and their family (<c>GetContentViewModel</c>), with the
    /// groups and family members a new one may name.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( UnavailabilityBlockType, "GetContent" )]
    public static IResult GetUnavailabilityContent( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var family = GroupsData.Family( context.Data, context.Person );
        var items = family.SelectMany( p => GroupsData.Array( p, "ScheduleExclusions" ).Select( e => (Person: p, Exclusion: e) ) )
            .Where( x => GroupsData.Date( x.Exclusion["EndDate"] ) >= DateTime.Today )
            .OrderBy( x => GroupsData.Date( x.Exclusion["StartDate"] ) )
            .Select( x => new JsonObject
            {
                ["Guid"] = x.Exclusion["Guid"]?.DeepClone(),
                ["PersonName"] = GroupsData.FullName( x.Person ),
                ["StartDate"] = GroupsData.Date( x.Exclusion["StartDate"] )?.ToString( "MMM d, yyyy" ),
                ["EndDate"] = GroupsData.Date( x.Exclusion["EndDate"] )?.ToString( "MMM d, yyyy" ),
                ["Description"] = x.Exclusion["Description"]?.DeepClone(),
                ["GroupName"] = GroupsData.Group( context.Data, BlockHelpers.Text( x.Exclusion["GroupGuid"] ) )?["Name"]?.DeepClone() ?? "All Groups"
            } );

        return BlockActions.Json( new JsonObject
        {
            ["Content"] = GroupsData.MergeList( BlockHelpers.Settings( context ), BlockHelpers.MergeFields( context ), "Item", items ),
            ["GroupInformation"] = new JsonArray( SchedulingGroups( context ).Select( g => ( JsonNode ) GroupsData.ListItem( g["Guid"], g["Name"] ) ).ToArray() ),
            ["FamilyMemberInformation"] = new JsonArray( family.Skip( 1 ).Select( p => ( JsonNode ) GroupsData.ListItem( p["PersonGuid"], GroupsData.FullName( p ) ) ).ToArray() ),
            ["IsDescriptionRequired"] = BlockHelpers.Flag( BlockHelpers.Settings( context )["IsDescriptionRequired"] )
        } );
    }

    /// <summary>
    /// Adds a blackout from <c>StartDate</c> to <c>EndDate</c> (for <c>GroupGuid</c>, or all groups) for each of
    /// <c>PersonGuids</c> (the person or their family), declining their serving times in it.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( UnavailabilityBlockType, "AddScheduleUnavailability" )]
    public static IResult AddScheduleUnavailability( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var start = GroupsData.Date( context.Body["StartDate"] )?.Date;
        var end = GroupsData.Date( context.Body["EndDate"] )?.Date;
        var groupGuid = BlockHelpers.AsGuid( context.Body["GroupGuid"] )?.ToString();
        var family = GroupsData.Family( context.Data, context.Person );
        var people = ( context.Body["PersonGuids"] as JsonArray ?? new JsonArray() ).Select( g => family.FirstOrDefault( p => GroupsData.Same( p["PersonGuid"], g ) ) ).ToList();
        var error = start == null || end == null ? "A start and end date are required."
            : end < start ? "The end date must not be before the start date."
            : start < DateTime.Today ? "The start date must not be in the past."
            : people.Count == 0 || people.Contains( null ) ? "Choose yourself or members of your family."
            : groupGuid != null && !SchedulingGroups( context ).Any( g => GroupsData.Same( g["Guid"], groupGuid ) ) ? "The group is not one of your serving groups."
            : string.IsNullOrWhiteSpace( BlockHelpers.Text( context.Body["Description"] ) ) && BlockHelpers.Flag( BlockHelpers.Settings( context )["IsDescriptionRequired"] ) ? "A description is required." : null;

        if ( error != null )
        {
            return BlockActions.Error( 400, error );
        }

        foreach ( var person in people.Distinct() )
        {
            GroupsData.Array( person, "ScheduleExclusions" ).Add( new JsonObject
            {
                ["Guid"] = Guid.NewGuid().ToString(),
                ["StartDate"] = GroupsData.Text( start.Value ),
                ["EndDate"] = GroupsData.Text( end.Value ),
                ["Description"] = BlockHelpers.Text( context.Body["Description"] ),
                ["GroupGuid"] = groupGuid
            } );

            foreach ( var group in context.Data.List( "Groups" ).Where( g => groupGuid == null || GroupsData.Same( g["Guid"], groupGuid ) ) )
            {
                foreach ( var attendance in GroupsData.Attendances( context.Data, group ).Where( a => GroupsData.Same( a["PersonGuid"], person["PersonGuid"] ) && a["Status"] != null
                    && GroupsData.Date( a["StartDateTime"] )?.Date is DateTime d && d >= start && d <= end ) )
                {
                    attendance["Status"] = "Declined";
                }
            }
        }

        return Results.Ok();
    }

    /// <summary>
    /// Removes the blackout <c>AttendanceGuid</c> of the person or their family.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( UnavailabilityBlockType, "DeleteScheduledUnavailability" )]
    public static IResult DeleteScheduledUnavailability( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        foreach ( var person in GroupsData.Family( context.Data, context.Person ) )
        {
            var exclusion = GroupsData.Array( person, "ScheduleExclusions" ).FirstOrDefault( e => GroupsData.Same( e["Guid"], context.Body["AttendanceGuid"] ) );

            if ( exclusion != null )
            {
                GroupsData.Array( person, "ScheduleExclusions" ).Remove( exclusion );

                return Results.Ok();
            }
        }

        return BlockActions.Error( 400, "The unavailability was not found." );
    }

    /// <summary>
    /// Gets the merge fields of a serving time.
    /// </summary>
    private static JsonObject AttendanceFields( BlockActionContext context, JsonObject group, JsonObject attendance )
    {
        var location = GroupsData.Array( group, "Locations" ).FirstOrDefault( l => GroupsData.Same( l["Guid"], attendance["LocationGuid"] ) );

        return new JsonObject
        {
            ["Guid"] = attendance["Guid"]?.DeepClone(),
            ["GroupName"] = group["Name"]?.DeepClone(),
            ["ScheduleName"] = GroupsData.Schedule( context.Data, attendance["ScheduleGuid"] )?["Name"]?.DeepClone(),
            ["Date"] = GroupsData.Display( attendance["StartDateTime"] ),
            ["Location"] = location?["Name"]?.DeepClone() ?? "Any location",
            ["Status"] = attendance["Status"]?.DeepClone(),
            ["DeclineReason"] = DeclineReasons( context ).FirstOrDefault( r => GroupsData.Same( r["Value"], attendance["DeclineReasonGuid"] ) )?["Text"]?.DeepClone()
        };
    }

    /// <summary>
    /// Gets the block's decline reasons (<c>ConfigurationValues.DeclineReasons</c>: <c>ListItemViewModel</c>s).
    /// </summary>
    private static IEnumerable<JsonObject> DeclineReasons( BlockActionContext context )
    {
        return ( context.Block["ConfigurationValues"]["DeclineReasons"] as JsonArray ?? new JsonArray() ).Select( r => r.AsObject() );
    }

    /// <summary>
    /// Runs a change of the signed-in person's upcoming serving time <c>AttendanceGuid</c>.
    /// </summary>
    private static IResult ChangeAttendance( BlockActionContext context, Func<JsonObject, JsonObject, IResult> change )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        foreach ( var group in context.Data.List( "Groups" ) )
        {
            var attendance = GroupsData.Attendances( context.Data, group ).FirstOrDefault( a => GroupsData.Same( a["Guid"], context.Body["AttendanceGuid"] ) );

            if ( attendance != null && GroupsData.Same( attendance["PersonGuid"], context.Person["PersonGuid"] ) && attendance["Status"] != null )
            {
                return GroupsData.Date( attendance["StartDateTime"] ) < DateTime.Today ? BlockActions.Error( 400, "This serving time has passed." ) : change( group, attendance );
            }
        }

        return BlockActions.Error( 404, "The serving time was not found." );
    }

    /// <summary>
    /// Sets the status (and decline reason) of the serving time <c>AttendanceGuid</c>.
    /// </summary>
    private static IResult SetStatus( BlockActionContext context, string status, string reason )
    {
        return ChangeAttendance( context, ( group, attendance ) =>
        {
            attendance["Status"] = status;
            attendance["DeclineReasonGuid"] = reason;

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Gets the scheduling groups the signed-in person is an active member of.
    /// </summary>
    private static IEnumerable<JsonObject> SchedulingGroups( BlockActionContext context )
    {
        return context.Data.List( "Groups" ).Where( g => BlockHelpers.Flag( g["IsSchedulingEnabled"] ) && GroupsData.ActiveMember( g, context.Person["PersonGuid"] ) != null );
    }

    /// <summary>
    /// Runs an action on a scheduling group the signed-in person is an active member of.
    /// </summary>
    private static IResult WithMembership( BlockActionContext context, JsonObject group, Func<JsonObject, JsonObject, IResult> action )
    {
        var member = group == null || context.Person == null ? null : GroupsData.ActiveMember( group, context.Person["PersonGuid"] );

        if ( member == null || !BlockHelpers.Flag( group["IsSchedulingEnabled"] ) )
        {
            return context.Person == null ? BlockHelpers.SignInRequired() : group == null ? BlockActions.Error( 404, "The group was not found." ) : BlockActions.Error( 403, "You do not serve in this group." );
        }

        return action( group, member );
    }

    /// <summary>
    /// Gets the group a sign-up request names, or for one without (servers before 1.15.2) the person's scheduling
    /// group that serves at its schedule.
    /// </summary>
    private static JsonObject RequestGroup( BlockActionContext context, JsonObject request )
    {
        return request["GroupGuid"] != null ? GroupsData.Group( context.Data, BlockHelpers.Text( request["GroupGuid"] ) )
            : context.Person == null ? null : SchedulingGroups( context ).FirstOrDefault( g => ScheduleGuids( g ).Any( s => GroupsData.Same( request["ScheduleGuid"], s ) ) );
    }

    /// <summary>
    /// Gets the number of weeks ahead the sign-up block shows (<c>ConfigurationValues.FutureWeeksToShow</c>).
    /// </summary>
    private static int FutureWeeks( BlockActionContext context ) => BlockHelpers.Number( context.Block["ConfigurationValues"]["FutureWeeksToShow"] );

    /// <summary>
    /// Gets the guids of the schedules a group serves at (those its locations host).
    /// </summary>
    private static IEnumerable<string> ScheduleGuids( JsonObject group )
    {
        return GroupsData.Array( group, "Locations" ).SelectMany( l => GroupsData.Array( l.AsObject(), "Schedules" ) ).Select( s => BlockHelpers.Text( s["ScheduleGuid"] ) ).Distinct();
    }

    /// <summary>
    /// Gets the locations of a group that host a schedule, in their order.
    /// </summary>
    private static IEnumerable<JsonObject> Locations( JsonObject group, JsonNode scheduleGuid )
    {
        return GroupsData.Array( group, "Locations" ).Select( l => l.AsObject() ).Where( l => Slot( l, scheduleGuid ) != null ).OrderBy( l => BlockHelpers.Number( l["Order"] ) );
    }

    /// <summary>
    /// Gets the capacities of a schedule at a location, or null when the location does not host it.
    /// </summary>
    private static JsonObject Slot( JsonObject location, JsonNode scheduleGuid )
    {
        return GroupsData.Array( location, "Schedules" ).FirstOrDefault( s => GroupsData.Same( s["ScheduleGuid"], scheduleGuid ) )?.AsObject();
    }

    /// <summary>
    /// Tells whether a location has no room left for a schedule (a maximum of 0 has no limit).
    /// </summary>
    private static bool IsFull( JsonObject location, JsonNode scheduleGuid, int scheduled )
    {
        var maximum = BlockHelpers.Number( Slot( location, scheduleGuid )["MaximumCapacity"] );

        return maximum > 0 && scheduled >= maximum;
    }

    /// <summary>
    /// Tells whether a time has no room left: each location has a maximum, and the people scheduled without a
    /// location fill the room the locations have left.
    /// </summary>
    private static bool IsTimeFull( JsonObject group, JsonNode scheduleGuid, List<JsonObject> scheduled )
    {
        var locations = Locations( group, scheduleGuid ).ToList();
        int Maximum( JsonObject location ) => BlockHelpers.Number( Slot( location, scheduleGuid )["MaximumCapacity"] );
        var room = locations.Sum( l => Math.Max( 0, Maximum( l ) - scheduled.Count( a => GroupsData.Same( a["LocationGuid"], l["Guid"] ) ) ) );

        return locations.All( l => Maximum( l ) > 0 ) && scheduled.Count( a => BlockHelpers.AsGuid( a["LocationGuid"] ) == null ) >= room;
    }

    /// <summary>
    /// Gets the attendances not declined of a group at one time of a schedule.
    /// </summary>
    private static List<JsonObject> Scheduled( BlockActionContext context, JsonObject group, JsonNode scheduleGuid, DateTime date )
    {
        return GroupsData.Attendances( context.Data, group )
            .Where( a => GroupsData.Same( a["ScheduleGuid"], scheduleGuid ) && GroupsData.Date( a["StartDateTime"] ) == date && a["Status"] != null && ( string ) a["Status"] != "Declined" )
            .ToList();
    }

    /// <summary>
    /// Tells whether a person has a blackout (for all groups or for this group) on a date.
    /// </summary>
    private static bool IsExcluded( JsonObject person, JsonObject group, DateTime date )
    {
        return GroupsData.Array( person, "ScheduleExclusions" ).Any( e => ( e["GroupGuid"] == null || GroupsData.Same( e["GroupGuid"], group["Guid"] ) )
            && GroupsData.Date( e["StartDate"] ) <= date.Date && GroupsData.Date( e["EndDate"] ) >= date.Date );
    }

    /// <summary>
    /// Gets a member's assignment preference for a schedule and location (null for anywhere).
    /// </summary>
    private static JsonObject Assignment( JsonObject member, JsonNode scheduleGuid, string locationGuid )
    {
        return GroupsData.Array( member, "Assignments" ).FirstOrDefault( a => GroupsData.Same( a["ScheduleGuid"], scheduleGuid )
            && ( locationGuid == null ? BlockHelpers.AsGuid( a["LocationGuid"] ) == null : GroupsData.Same( a["LocationGuid"], locationGuid ) ) )?.AsObject();
    }

    /// <summary>
    /// Gets the upcoming times of a group's schedules in the weeks from <paramref name="startWeek"/> up to
    /// <paramref name="endWeek"/> that the person is not scheduled for, is not unavailable on and that are not full.
    /// </summary>
    private static IEnumerable<(JsonObject Schedule, DateTime Date)> OpenTimes( BlockActionContext context, JsonObject group, int startWeek, int endWeek )
    {
        var from = DateTime.Today.AddDays( 7 * startWeek );
        var to = DateTime.Today.AddDays( 7 * endWeek );

        return ScheduleGuids( group ).Select( g => GroupsData.Schedule( context.Data, g ) ).Where( s => s != null )
            .SelectMany( s => Enumerable.Range( 0, endWeek + 1 ).Select( n => (Schedule: s, Date: GroupsData.Occurrence( s, n )) ) )
            .Where( o => o.Date >= from && o.Date < to && o.Date > DateTime.Now )
            .Where( o =>
            {
                var scheduled = Scheduled( context, group, o.Schedule["Guid"], o.Date );

                return !scheduled.Any( a => GroupsData.Same( a["PersonGuid"], context.Person["PersonGuid"] ) ) && !IsExcluded( context.Person, group, o.Date )
                    && !IsTimeFull( group, o.Schedule["Guid"], scheduled );
            } )
            .OrderBy( o => o.Date );
    }
}
