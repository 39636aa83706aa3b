// Stands in for the server side of the reminder blocks: ReminderDashboard (223F5122-C93A-44CD-BFB7-AF990A2B6B65),
// ReminderList (E3FD3E7B-BF9D-4008-B71D-DF857DC20D7B) and ReminderEdit (BA26C29E-660C-470D-9FEA-5830DB15E935).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The reminder actions over the data's <c>Reminders</c> ({ Guid, Id, ReminderTypeGuid, PersonGuid (assigned to),
/// EntityGuid, ReminderDate, Note, IsComplete, RenewPeriodDays, RenewMaxCount, RenewCurrentCount }) and
/// <c>ReminderTypes</c> ({ Guid, Name, HighlightColor, EntityTypeGuid }). A completed reminder that renews
/// (every RenewPeriodDays days, at most RenewMaxCount times) gets a next reminder.
/// </summary>
public static class ReminderActions
{
    private const string DashboardBlockType = "223F5122-C93A-44CD-BFB7-AF990A2B6B65";

    private const string ListBlockType = "E3FD3E7B-BF9D-4008-B71D-DF857DC20D7B";

    private const string EditBlockType = "BA26C29E-660C-470D-9FEA-5830DB15E935";

    private static readonly string[] CompletionFilters = { "All", "Incomplete", "Complete", "Past", "IncludeCompleted" };

    /// <summary>
    /// Answers <c>ReminderDashboardInfoBag</c>: the signed-in person's due, future, completed and all reminders
    /// counted, each with the list page parameters that show them, and the count per reminder type.
    /// </summary>
    [BlockAction( DashboardBlockType, "GetReminderDashboardData" )]
    public static IResult GetReminderDashboardData( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var reminders = Items( context ).Where( r => NotesHelpers.Same( r["PersonGuid"], context.Person["PersonGuid"] ) ).ToList();
        var now = NotesHelpers.DateText( DateTime.Now );

        JsonNode Option( string name, string completion, string icon, int count, string startDate = null )
        {
            var parameters = new JsonObject { ["CompletionFilter"] = completion, ["CollectionHeader"] = name };

            if ( startDate != null )
            {
                parameters["StartDateFilter"] = startDate;
            }

            return new JsonObject
            {
                ["Name"] = name,
                ["CssClass"] = $"reminders-{name.ToLowerInvariant()}",
                ["IconClass"] = icon,
                ["TotalReminderCount"] = count,
                ["Parameters"] = parameters
            };
        }

        return BlockActions.Json( new JsonObject
        {
            ["FilteredReminderOptionBags"] = new JsonArray(
                Option( "Due", "Past", "bell", reminders.Count( r => Matches( r, "Past", null, null ) ) ),
                Option( "Future", "Incomplete", "calendar", reminders.Count( r => Matches( r, "Incomplete", DateTime.Now, null ) ), now ),
                Option( "Completed", "Complete", "check", reminders.Count( r => Matches( r, "Complete", null, null ) ) ),
                Option( "All", "All", "list", reminders.Count ) ),
            ["ReminderTypeInfoBags"] = new JsonArray( NotesHelpers.Items( context.Data, "ReminderTypes" )
                .Select( t => ( JsonNode ) TypeBag( t, reminders.Count( r => NotesHelpers.Same( r["ReminderTypeGuid"], t["Guid"] ) ) ) ).ToArray() )
        } );
    }

    /// <summary>
    /// Answers <c>List&lt;ReminderInfoBag&gt;</c> for <c>requestBag</c> (<c>RequestBag</c>): the reminders of its person
    /// that match its entity, types and <c>Filter</c>, by date, from <c>StartIndex</c> (-1 and Count -1: all).
    /// </summary>
    [BlockAction( ListBlockType, "GetReminders" )]
    public static IResult GetReminders( BlockActionContext context )
    {
        var request = context.Body["requestBag"] as JsonObject ?? new JsonObject();
        var filter = request["Filter"] as JsonObject ?? new JsonObject();
        var excluded = request["ExcludedReminderTypes"] as JsonArray ?? new JsonArray();
        var completion = BlockHelpers.EnumName( filter["CompletionFilter"], CompletionFilters );
        var count = BlockHelpers.Number( request["Count"] );

        if ( context.Person == null || !NotesHelpers.Same( request["PersonGuid"], context.Person["PersonGuid"] ) && !NotesHelpers.IsAdministrator( context ) )
        {
            return BlockActions.Error( 403, "You may only see your own reminders." );
        }

        var reminders = Items( context )
            .Where( r => NotesHelpers.Same( r["PersonGuid"], request["PersonGuid"] ) && !excluded.Any( g => NotesHelpers.Same( g, r["ReminderTypeGuid"] ) ) )
            .Where( r => ( request["ReminderTypeGuid"] == null || NotesHelpers.Same( r["ReminderTypeGuid"], request["ReminderTypeGuid"] ) )
                && ( filter["ReminderType"] == null || NotesHelpers.Same( r["ReminderTypeGuid"], filter["ReminderType"] ) ) )
            .Where( r => ( request["EntityGuid"] == null || NotesHelpers.Same( r["EntityGuid"], request["EntityGuid"] ) )
                && ( request["EntityTypeGuid"] == null || NotesHelpers.Same( Type( context, r )?["EntityTypeGuid"], request["EntityTypeGuid"] ) ) )
            .Where( r => Matches( r, completion, NotesHelpers.Date( filter["StartDate"] ), NotesHelpers.Date( filter["EndDate"] ) ) )
            .OrderBy( r => NotesHelpers.Date( r["ReminderDate"] ) )
            .Skip( Math.Max( BlockHelpers.Number( request["StartIndex"] ), 0 ) )
            .Take( count < 0 ? int.MaxValue : count );

        return BlockActions.Json( new JsonArray( reminders.Select( r => ( JsonNode ) InfoBag( context, r ) ).ToArray() ) );
    }

    /// <summary>
    /// Marks one of the person's reminders (<c>ReminderGuid</c>) complete or not (<c>Complete</c>). Completing a
    /// renewing reminder adds its next one; marking it incomplete again takes that one back while it is open.
    /// </summary>
    [BlockAction( ListBlockType, "SetReminderCompletion" )]
    public static IResult SetReminderCompletion( BlockActionContext context )
    {
        var reminder = Mine( context, context.Body["ReminderGuid"] );

        if ( reminder == null )
        {
            return BlockActions.Error( 404, "The reminder was not found." );
        }

        var complete = BlockHelpers.Flag( context.Body["Complete"] );
        var renewal = NotesHelpers.Find( context.Data, "Reminders", reminder["RenewedAsGuid"] );
        var period = BlockHelpers.Number( reminder["RenewPeriodDays"] );
        var renewCount = BlockHelpers.Number( reminder["RenewCurrentCount"] ) + 1;

        if ( complete && renewal == null && period > 0 && ( reminder["RenewMaxCount"] == null || renewCount <= BlockHelpers.Number( reminder["RenewMaxCount"] ) ) )
        {
            renewal = reminder.DeepClone().AsObject();
            renewal["Guid"] = Guid.NewGuid().ToString();
            renewal["Id"] = NotesHelpers.NextId( context.Data, "Reminders" );
            renewal["ReminderDate"] = NotesHelpers.DateText( NotesHelpers.Date( reminder["ReminderDate"] ).Value.AddDays( period ) );
            renewal["RenewCurrentCount"] = renewCount;
            reminder["RenewedAsGuid"] = renewal["Guid"]?.DeepClone();
            NotesHelpers.Store( context.Data, "Reminders" ).Add( renewal );
        }
        else if ( !complete && renewal != null && !BlockHelpers.Flag( renewal["IsComplete"] ) )
        {
            NotesHelpers.Store( context.Data, "Reminders" ).Remove( renewal );
            reminder.Remove( "RenewedAsGuid" );
        }

        reminder["IsComplete"] = complete;

        return Results.Ok();
    }

    /// <summary>
    /// Deletes one of the person's reminders (<c>ReminderGuid</c>).
    /// </summary>
    [BlockAction( ListBlockType, "DeleteReminder" )]
    public static IResult DeleteReminder( BlockActionContext context )
    {
        var reminder = Mine( context, context.Body["ReminderGuid"] );

        if ( reminder == null )
        {
            return BlockActions.Error( 404, "The reminder was not found." );
        }

        NotesHelpers.Store( context.Data, "Reminders" ).Remove( reminder );

        return Results.Ok();
    }

    /// <summary>
    /// Answers the edit <c>ResponseBag { Reminder, ReminderTypes }</c>: the reminder <c>ReminderGuid</c>, or for a new
    /// one on <c>EntityGuid</c> a reminder with that entity and the page's <c>ReminderText</c>; the types of the entity type.
    /// </summary>
    [BlockAction( EditBlockType, "GetReminderEditData" )]
    public static IResult GetReminderEditData( BlockActionContext context )
    {
        var reminder = Mine( context, context.Body["ReminderGuid"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( context.Body["ReminderGuid"] != null && reminder == null )
        {
            return BlockActions.Error( 404, "The reminder was not found." );
        }

        var entityTypeGuid = reminder == null ? context.Body["EntityTypeGuid"] : Type( context, reminder )?["EntityTypeGuid"];
        var types = NotesHelpers.Items( context.Data, "ReminderTypes" ).Where( t => NotesHelpers.Same( t["EntityTypeGuid"], entityTypeGuid ) ).ToList();
        JsonObject bag = null;

        if ( reminder != null )
        {
            bag = InfoBag( context, reminder );
        }
        else if ( context.Body["EntityGuid"] != null && types.Count > 0 )
        {
            context.PageParameters.TryGetValue( "ReminderText", out var text );
            bag = InfoBag( context, new JsonObject
            {
                ["Guid"] = Guid.Empty.ToString(),
                ["ReminderTypeGuid"] = types[0]["Guid"]?.DeepClone(),
                ["PersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["EntityGuid"] = context.Body["EntityGuid"]?.DeepClone(),
                ["Note"] = text
            } );
        }

        return BlockActions.Json( new JsonObject
        {
            ["Reminder"] = bag,
            ["ReminderTypes"] = new JsonArray( types.Select( t => ( JsonNode ) TypeBag( t, Items( context ).Count( r => NotesHelpers.Same( r["ReminderTypeGuid"], t["Guid"] ) && NotesHelpers.Same( r["PersonGuid"], context.Person["PersonGuid"] ) ) ) ).ToArray() )
        } );
    }

    /// <summary>
    /// Adds a reminder, or changes the person's reminder <c>ReminderGuid</c>, from <c>ReminderBag</c> (type, date,
    /// entity, note, renewal, assigned person); links the page's <c>LinkedNoteGuid</c> note to it.
    /// </summary>
    [BlockAction( EditBlockType, "CreateOrUpdateReminder" )]
    public static IResult CreateOrUpdateReminder( BlockActionContext context )
    {
        var bag = context.Body["ReminderBag"] as JsonObject ?? new JsonObject();
        var reminder = Mine( context, context.Body["ReminderGuid"] );
        var type = NotesHelpers.Find( context.Data, "ReminderTypes", bag["ReminderTypeGuid"] );
        var entityType = type == null ? null : NotesHelpers.Find( context.Data, "EntityTypes", type["EntityTypeGuid"] );
        var assignee = bag["AssignedToPrimaryAliasGuid"] == null ? context.Person : context.Data.FindPerson( "PersonAliasGuid", BlockHelpers.Text( bag["AssignedToPrimaryAliasGuid"] ) );
        var period = bag["RenewPeriodDays"] == null ? ( int? ) null : BlockHelpers.Number( bag["RenewPeriodDays"] );
        var maxCount = bag["RenewMaxCount"] == null ? ( int? ) null : BlockHelpers.Number( bag["RenewMaxCount"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( context.Body["ReminderGuid"] != null && reminder == null )
        {
            return BlockActions.Error( 404, "The reminder was not found." );
        }

        if ( type == null || NotesHelpers.Date( bag["ReminderDate"] ) == null )
        {
            return NotesHelpers.Invalid( "A reminder type and date are required." );
        }

        if ( entityType?["List"] != null && NotesActions.Entity( context.Data, entityType, bag["EntityGuid"] ) == null )
        {
            return NotesHelpers.Invalid( "The reminder's subject was not found." );
        }

        if ( assignee == null || period < 0 || maxCount < 0 || maxCount > 0 && !( period > 0 ) )
        {
            return NotesHelpers.Invalid( "The assigned person or the renewal is not valid." );
        }

        if ( reminder == null )
        {
            reminder = new JsonObject { ["Guid"] = Guid.NewGuid().ToString(), ["Id"] = NotesHelpers.NextId( context.Data, "Reminders" ), ["IsComplete"] = false };
            NotesHelpers.Store( context.Data, "Reminders" ).Add( reminder );
        }

        reminder["ReminderTypeGuid"] = type["Guid"]?.DeepClone();
        reminder["PersonGuid"] = assignee["PersonGuid"]?.DeepClone();
        reminder["EntityGuid"] = bag["EntityGuid"]?.DeepClone();
        reminder["ReminderDate"] = NotesHelpers.DateText( NotesHelpers.Date( bag["ReminderDate"] ).Value );
        reminder["Note"] = bag["Note"]?.DeepClone();
        reminder["RenewPeriodDays"] = period;
        reminder["RenewMaxCount"] = maxCount;

        context.PageParameters.TryGetValue( "LinkedNoteGuid", out var linkedNoteGuid );
        context.PageParameters.TryGetValue( "LinkedNoteTypeGuid", out var linkedNoteTypeGuid );
        var note = NotesHelpers.Find( context.Data, "Notes", linkedNoteGuid );

        if ( note != null && NotesHelpers.Same( note["AuthorPersonGuid"], context.Person["PersonGuid"] ) && NotesHelpers.Find( context.Data, "NoteTypes", linkedNoteTypeGuid ) != null )
        {
            note["NoteTypeGuid"] = linkedNoteTypeGuid;
            note["EntityGuid"] = reminder["Guid"]?.DeepClone();
        }

        return Results.Ok();
    }

    /// <summary>
    /// Tells whether a reminder passes a completion filter (Past: open and due by now) and a date range.
    /// </summary>
    private static bool Matches( JsonObject reminder, string completion, DateTime? start, DateTime? end )
    {
        var complete = BlockHelpers.Flag( reminder["IsComplete"] );
        var date = NotesHelpers.Date( reminder["ReminderDate"] );

        return completion switch
        {
            "Incomplete" => !complete,
            "Complete" => complete,
            "Past" => !complete && date <= DateTime.Now,
            _ => true
        } && ( start == null || date >= start ) && ( end == null || date <= end );
    }

    /// <summary>
    /// Builds the <c>ReminderInfoBag</c> of a reminder.
    /// </summary>
    private static JsonObject InfoBag( BlockActionContext context, JsonObject reminder )
    {
        var type = Type( context, reminder );
        var entityType = type == null ? null : NotesHelpers.Find( context.Data, "EntityTypes", type["EntityTypeGuid"] );
        var entity = NotesActions.Entity( context.Data, entityType, reminder["EntityGuid"] );
        var isPerson = NotesHelpers.Same( entityType?["List"], "People" ) && entity != null;

        return new JsonObject
        {
            ["Guid"] = reminder["Guid"]?.DeepClone(),
            ["Name"] = isPerson ? NotesHelpers.FullName( entity ) : entity?["Name"]?.DeepClone() ?? entityType?["Name"]?.DeepClone(),
            ["ReminderTypeGuid"] = reminder["ReminderTypeGuid"]?.DeepClone(),
            ["ReminderTypeName"] = type?["Name"]?.DeepClone(),
            ["ReminderDate"] = NotesHelpers.OffsetText( reminder["ReminderDate"] ),
            ["EntityTypeGuid"] = type?["EntityTypeGuid"]?.DeepClone(),
            ["EntityTypeName"] = entityType?["Name"]?.DeepClone(),
            ["EntityGuid"] = reminder["EntityGuid"]?.DeepClone(),
            ["EntityDetailParameters"] = isPerson ? new JsonObject { ["PersonGuid"] = entity["PersonGuid"]?.DeepClone() } : new JsonObject(),
            ["Note"] = reminder["Note"]?.DeepClone(),
            ["PhotoUrl"] = isPerson ? entity["PhotoUrl"]?.DeepClone() : null,
            ["IsComplete"] = BlockHelpers.Flag( reminder["IsComplete"] ),
            ["RenewPeriodDays"] = reminder["RenewPeriodDays"]?.DeepClone(),
            ["RenewMaxCount"] = reminder["RenewMaxCount"]?.DeepClone(),
            ["AssignedToPrimaryAliasGuid"] = NotesHelpers.Person( context.Data, reminder["PersonGuid"] )?["PersonAliasGuid"]?.DeepClone()
        };
    }

    /// <summary>
    /// Builds the <c>ReminderTypeInfoBag</c> of a reminder type with a count.
    /// </summary>
    private static JsonObject TypeBag( JsonObject type, int count ) => new()
    {
        ["Guid"] = type["Guid"]?.DeepClone(),
        ["Name"] = type["Name"]?.DeepClone(),
        ["HighlightColor"] = type["HighlightColor"]?.DeepClone(),
        ["TotalReminderCount"] = count
    };

    /// <summary>
    /// Gets the reminders.
    /// </summary>
    private static IEnumerable<JsonObject> Items( BlockActionContext context ) => NotesHelpers.Items( context.Data, "Reminders" );

    /// <summary>
    /// Gets the type of a reminder.
    /// </summary>
    private static JsonObject Type( BlockActionContext context, JsonObject reminder ) => NotesHelpers.Find( context.Data, "ReminderTypes", reminder["ReminderTypeGuid"] );

    /// <summary>
    /// Gets a reminder assigned to the signed-in person, or null.
    /// </summary>
    private static JsonObject Mine( BlockActionContext context, JsonNode reminderGuid )
    {
        var reminder = NotesHelpers.Find( context.Data, "Reminders", reminderGuid );

        return context.Person != null && reminder != null && NotesHelpers.Same( reminder["PersonGuid"], context.Person["PersonGuid"] ) ? reminder : null;
    }
}
