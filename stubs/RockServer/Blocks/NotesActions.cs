// Stands in for the server side of the note blocks: MyNotes (9BDE231C-B6A7-4753-BBB8-1531F6362387),
// Notes (5B337D89-A298-4620-A0BE-078A41BC054B) and QuickNote (B7E187C8-6F74-4FBD-8853-5BAC48F5822C).
using System.Text;
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The note actions over the data's <c>Notes</c> ({ Guid, Id, NoteTypeGuid, EntityGuid, ParentNoteGuid, Text,
/// AuthorPersonGuid, CreatedDateTime, IsAlert, IsPrivate, IsPinned }), <c>NoteTypes</c> ({ Guid, Id, Name,
/// EntityTypeGuid, UserSelectable, IsMentionEnabled, AllowsReplies, Color }) and <c>EntityTypes</c>
/// ({ Guid, Id, Name, List, Key }: where the entities of the type are kept).
/// </summary>
public static class NotesActions
{
    private const string MyNotesBlockType = "9BDE231C-B6A7-4753-BBB8-1531F6362387";

    private const string NotesBlockType = "5B337D89-A298-4620-A0BE-078A41BC054B";

    private const string QuickNoteBlockType = "B7E187C8-6F74-4FBD-8853-5BAC48F5822C";

    /// <summary>
    /// Answers <c>GetInitialDataResponseBag</c>: the first page of the person's notes, the note types
    /// and the note types a note can be linked to a person with.
    /// </summary>
    [BlockAction( MyNotesBlockType, "GetInitialData" )]
    public static IResult GetInitialData( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var result = MyNotesPage( context, context.Body["options"] as JsonObject ?? new JsonObject() );
        var personTypes = NoteTypes( context.Data ).Where( t => BlockHelpers.Flag( t["UserSelectable"] ) && NotesHelpers.Same( EntityType( context.Data, t )?["List"], "People" ) );

        result["ViewableNoteTypes"] = new JsonArray( NoteTypes( context.Data ).Select( t => ( JsonNode ) new JsonObject
        {
            ["Guid"] = t["Guid"]?.DeepClone(),
            ["Name"] = t["Name"]?.DeepClone(),
            ["UserSelectable"] = BlockHelpers.Flag( t["UserSelectable"] ),
            ["IsMentionEnabled"] = BlockHelpers.Flag( t["IsMentionEnabled"] ),
            ["EntityTypeId"] = EntityType( context.Data, t )?["Id"]?.DeepClone() ?? 0
        } ).ToArray() );
        result["LinkPersonNoteTypes"] = new JsonArray( personTypes.Select( t => ( JsonNode ) new JsonObject { ["Value"] = t["Guid"]?.DeepClone(), ["Text"] = t["Name"]?.DeepClone() } ).ToArray() );

        return BlockActions.Json( result );
    }

    /// <summary>
    /// Answers <c>GetMyNotesResponseBag</c>: a page of the person's notes for <c>options</c> (<c>GetMyNotesRequestBag</c>).
    /// </summary>
    [BlockAction( MyNotesBlockType, "GetMyNotes" )]
    public static IResult GetMyNotes( BlockActionContext context )
    {
        return context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Json( MyNotesPage( context, context.Body["options"] as JsonObject ?? new JsonObject() ) );
    }

    /// <summary>
    /// Answers one of the person's notes (<c>noteGuid</c>) as a <c>NoteItemBag</c>.
    /// </summary>
    [BlockAction( MyNotesBlockType, "GetSingleNote" )]
    public static IResult GetSingleNote( BlockActionContext context )
    {
        var note = NotesHelpers.Find( context.Data, "Notes", context.Body["noteGuid"] );

        if ( context.Person == null || note == null || !IsAuthor( context, note ) )
        {
            return BlockActions.Error( 404, "The note was not found." );
        }

        return BlockActions.Json( NoteItem( context, note ) );
    }

    /// <summary>
    /// Changes one of the person's notes from <c>options</c> (<c>UpdateNoteRequestBag</c>), or adds it as a
    /// personal note when no note has its guid.
    /// </summary>
    [BlockAction( MyNotesBlockType, "UpdateNote" )]
    public static IResult UpdateNote( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();
        var note = NotesHelpers.Find( context.Data, "Notes", options["NoteGuid"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( note != null && !IsAuthor( context, note ) )
        {
            return BlockActions.Error( 403, "You may only edit your own notes." );
        }

        return SaveNote( context, note, options["NoteTypeGuid"], null, BlockHelpers.Text( options["NoteText"] ), options["IsAlert"], options["IsPrivate"], options["NoteGuid"], out _ );
    }

    /// <summary>
    /// Deletes one of the person's notes (<c>options.NoteGuid</c>), and with <c>DeleteLinkedEntity</c> the
    /// reminder (or other stored entity) it is linked to.
    /// </summary>
    [BlockAction( MyNotesBlockType, "DeleteNote" )]
    public static IResult DeleteMyNote( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();
        var note = NotesHelpers.Find( context.Data, "Notes", options["NoteGuid"] );

        if ( context.Person == null || note == null || !IsAuthor( context, note ) )
        {
            return BlockActions.Error( 404, "The note was not found." );
        }

        var entityType = EntityType( context.Data, NoteType( context.Data, note ) );

        if ( BlockHelpers.Flag( options["DeleteLinkedEntity"] ) && entityType?["List"] != null && !NotesHelpers.Same( entityType["List"], "People" ) )
        {
            var list = NotesHelpers.Store( context.Data, ( string ) entityType["List"] );
            list.Remove( list.FirstOrDefault( e => NotesHelpers.Same( e[( string ) entityType["Key"]], note["EntityGuid"] ) ) );
        }

        Delete( context, note );

        return Results.Ok();
    }

    /// <summary>
    /// Links one of the person's notes to a person from <c>options</c> (<c>LinkToPersonRequestBag</c>).
    /// </summary>
    [BlockAction( MyNotesBlockType, "LinkToPerson" )]
    public static IResult LinkToPerson( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();
        var note = NotesHelpers.Find( context.Data, "Notes", options["NoteGuid"] );
        var person = NotesHelpers.Person( context.Data, options["PersonGuid"] );
        var type = NotesHelpers.Find( context.Data, "NoteTypes", options["NoteTypeGuid"] );

        if ( context.Person == null || note == null || !IsAuthor( context, note ) )
        {
            return BlockActions.Error( 404, "The note was not found." );
        }

        if ( person == null || type == null || !NotesHelpers.Same( EntityType( context.Data, type )?["List"], "People" ) )
        {
            return NotesHelpers.Invalid( "Choose a person and a person note type." );
        }

        note["EntityGuid"] = person["PersonGuid"]?.DeepClone();
        note["NoteTypeGuid"] = type["Guid"]?.DeepClone();
        note["IsAlert"] = BlockHelpers.Flag( options["IsAlert"] );
        note["IsPrivate"] = BlockHelpers.Flag( options["IsPrivate"] );
        note["IsPinned"] = BlockHelpers.Flag( options["PinToTop"] );

        return Results.Ok();
    }

    /// <summary>
    /// Answers <c>InitialData</c>: the first <c>count</c> notes on the block's entity and the note types the person may add.
    /// </summary>
    [BlockAction( NotesBlockType, "GetInitialData" )]
    public static IResult GetNotesInitialData( BlockActionContext context )
    {
        return BlockActions.Json( new JsonObject
        {
            ["Notes"] = new JsonArray( EntityNotes( context, null ).Take( Math.Max( BlockHelpers.Number( context.Body["count"] ), 1 ) ).Select( n => ( JsonNode ) NoteBag( context, n ) ).ToArray() ),
            ["EditableNoteTypes"] = EditableNoteTypes( context )
        } );
    }

    /// <summary>
    /// Answers a page (<c>startIndex</c>, <c>count</c>) of the notes under <c>parentNoteGuid</c> (top-level notes when null).
    /// </summary>
    [BlockAction( NotesBlockType, "GetNotes" )]
    public static IResult GetNotes( BlockActionContext context )
    {
        var notes = EntityNotes( context, context.Body["parentNoteGuid"] ).Skip( Math.Max( BlockHelpers.Number( context.Body["startIndex"] ), 0 ) ).Take( BlockHelpers.Number( context.Body["count"] ) );

        return BlockActions.Json( new JsonArray( notes.Select( n => ( JsonNode ) NoteBag( context, n ) ).ToArray() ) );
    }

    /// <summary>
    /// Answers one note on the block's entity (<c>noteGuid</c>) as a <c>Note</c>.
    /// </summary>
    [BlockAction( NotesBlockType, "GetNote" )]
    public static IResult GetNote( BlockActionContext context )
    {
        var note = VisibleNote( context, context.Body["noteGuid"] );

        return note == null ? BlockActions.Error( 404, "The note was not found." ) : BlockActions.Json( NoteBag( context, note ) );
    }

    /// <summary>
    /// Answers <c>NotesTemplateViewModel</c>: the notes under <c>parentNoteGuid</c> as XAML (each note merged into
    /// <c>Settings.NoteTemplate</c>) and the note types the person may add.
    /// </summary>
    [BlockAction( NotesBlockType, "GetNotesTemplate" )]
    public static IResult GetNotesTemplate( BlockActionContext context )
    {
        var template = BlockHelpers.Text( BlockHelpers.Settings( context )["NoteTemplate"] ) ?? "<Label Text=\"{{ Note.Name }}: {{ Note.Text }}\" />";
        var content = new StringBuilder( "<StackLayout Spacing=\"8\">" );

        foreach ( var note in EntityNotes( context, context.Body["parentNoteGuid"] ) )
        {
            var bag = NoteBag( context, note );

            content.Append( BlockHelpers.Merge( template, new JsonObject { ["Note"] = bag } ) );

            if ( BlockHelpers.Flag( bag["CanEdit"] ) )
            {
                content.Append( $"<Button Text=\"Edit\" Command=\"{{Binding EditNote}}\" CommandParameter=\"{bag["Guid"]}\" />" );
            }
        }

        return BlockActions.Json( new JsonObject
        {
            ["Content"] = content.Append( "<Button Text=\"Add Note\" Command=\"{Binding AddNote}\" /></StackLayout>" ).ToString(),
            ["EditableNoteTypes"] = EditableNoteTypes( context )
        } );
    }

    /// <summary>
    /// Adds a note (or a reply under <c>parentNoteGuid</c>) on the block's entity, or changes the person's note
    /// <c>noteGuid</c>; answers the note as a <c>Note</c>.
    /// </summary>
    [BlockAction( NotesBlockType, "SaveNote" )]
    public static IResult SaveEntityNote( BlockActionContext context )
    {
        var body = context.Body;
        var note = VisibleNote( context, body["noteGuid"] );
        var parent = VisibleNote( context, body["parentNoteGuid"] );
        var typeGuids = BlockHelpers.Settings( context )["NoteTypeGuids"] as JsonArray ?? new JsonArray();

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( EntityGuid( context ) == null )
        {
            return NotesHelpers.Invalid( "These notes are not about anyone." );
        }

        if ( body["noteGuid"] != null && ( note == null || !IsAuthor( context, note ) ) )
        {
            return BlockActions.Error( 403, "You may only edit your own notes." );
        }

        if ( body["parentNoteGuid"] != null && ( parent == null || !BlockHelpers.Flag( NoteType( context.Data, parent )?["AllowsReplies"] ) ) )
        {
            return NotesHelpers.Invalid( "Replies cannot be added to this note." );
        }

        if ( !typeGuids.Any( g => NotesHelpers.Same( g, body["noteTypeGuid"] ) ) && !NotesHelpers.Same( note?["NoteTypeGuid"], body["noteTypeGuid"] ) )
        {
            return NotesHelpers.Invalid( "That note type cannot be used here." );
        }

        var result = SaveNote( context, note, body["noteTypeGuid"], note?["EntityGuid"] ?? EntityGuid( context ), BlockHelpers.Text( body["text"] ), body["isAlert"], body["isPrivate"], null, out var saved );

        if ( saved != null && note == null )
        {
            saved["ParentNoteGuid"] = parent?["Guid"]?.DeepClone();
        }

        return saved == null ? result : BlockActions.Json( NoteBag( context, saved ) );
    }

    /// <summary>
    /// Deletes a note on the block's entity (<c>noteGuid</c>) and its replies; its author or an administrator may.
    /// </summary>
    [BlockAction( NotesBlockType, "DeleteNote" )]
    public static IResult DeleteEntityNote( BlockActionContext context )
    {
        var note = VisibleNote( context, context.Body["noteGuid"] );

        if ( note == null || !( IsAuthor( context, note ) || NotesHelpers.IsAdministrator( context ) ) )
        {
            return BlockActions.Error( 403, "You may not delete this note." );
        }

        var bag = NoteBag( context, note );
        Delete( context, note );

        return BlockActions.Json( bag );
    }

    /// <summary>
    /// Saves <c>options.NoteText</c> as a note of <c>Settings.NoteTypeGuid</c> on the page's person
    /// (<c>PersonGuid</c>), or as a personal note without an entity.
    /// </summary>
    [BlockAction( QuickNoteBlockType, "SaveNote" )]
    public static IResult SaveQuickNote( BlockActionContext context )
    {
        var text = BlockHelpers.Text( context.Body["options"]?["NoteText"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        context.PageParameters.TryGetValue( "PersonGuid", out var personGuid );

        return SaveNote( context, null, BlockHelpers.Settings( context )["NoteTypeGuid"], NotesHelpers.Person( context.Data, personGuid )?["PersonGuid"], text, false, false, null, out _ );
    }

    /// <summary>
    /// Adds a note, or changes one, after checking its text and type.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="note">The note to change, or null to add one.</param>
    /// <param name="noteTypeGuid">The note type.</param>
    /// <param name="entityGuid">The entity of a new note, null for a personal note.</param>
    /// <param name="text">The text.</param>
    /// <param name="isAlert">Whether the note is an alert.</param>
    /// <param name="isPrivate">Whether only its author sees the note.</param>
    /// <param name="guid">The guid of a new note, or null for a new guid.</param>
    /// <param name="saved">Set to the note saved, or null.</param>
    /// <returns>The result: 200, or the error.</returns>
    private static IResult SaveNote( BlockActionContext context, JsonObject note, JsonNode noteTypeGuid, JsonNode entityGuid, string text, JsonNode isAlert, JsonNode isPrivate, JsonNode guid, out JsonObject saved )
    {
        var type = NotesHelpers.Find( context.Data, "NoteTypes", noteTypeGuid );
        saved = null;

        if ( string.IsNullOrWhiteSpace( text ) )
        {
            return NotesHelpers.Invalid( "The note cannot be empty." );
        }

        if ( type == null )
        {
            return NotesHelpers.Invalid( "The note type was not found." );
        }

        if ( note == null )
        {
            note = new JsonObject
            {
                ["Guid"] = BlockHelpers.AsGuid( guid )?.ToString() ?? Guid.NewGuid().ToString(),
                ["Id"] = NotesHelpers.NextId( context.Data, "Notes" ),
                ["EntityGuid"] = entityGuid?.DeepClone(),
                ["AuthorPersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["CreatedDateTime"] = NotesHelpers.DateText( DateTime.Now )
            };
            NotesHelpers.Store( context.Data, "Notes" ).Add( note );
        }

        note["NoteTypeGuid"] = type["Guid"]?.DeepClone();
        note["Text"] = text.Trim();
        note["IsAlert"] = BlockHelpers.Flag( isAlert );
        note["IsPrivate"] = BlockHelpers.Flag( isPrivate );
        saved = note;

        return Results.Ok();
    }

    /// <summary>
    /// Deletes a note and, one level after another, its replies.
    /// </summary>
    private static void Delete( BlockActionContext context, JsonObject note )
    {
        var notes = NotesHelpers.Store( context.Data, "Notes" );

        foreach ( var reply in NotesHelpers.Items( context.Data, "Notes" ).Where( n => n["ParentNoteGuid"] != null && NotesHelpers.Same( n["ParentNoteGuid"], note["Guid"] ) ) )
        {
            Delete( context, reply );
        }

        notes.Remove( note );
    }

    /// <summary>
    /// Gets one page of the person's notes with the filter of a <c>GetMyNotesRequestBag</c>: before
    /// <c>BeforeDate</c> (whole days when the block groups notes by date) or from <c>Index</c>.
    /// </summary>
    /// <returns>The <c>{ Notes, HasMore }</c> object.</returns>
    private static JsonObject MyNotesPage( BlockActionContext context, JsonObject options )
    {
        var filter = options["Filter"] as JsonObject ?? new JsonObject();
        var showLinked = BlockHelpers.Flag( filter["ShowLinkedNotes"] );
        var showStandalone = BlockHelpers.Flag( filter["ShowStandaloneNotes"] );
        var types = ( filter["LimitToNoteTypes"] as JsonArray ?? new JsonArray() ).Select( BlockHelpers.AsGuid ).ToList();
        var start = BlockHelpers.Flag( filter["UseCustomDateRange"] ) ? NotesHelpers.Date( filter["DateRangeStart"] )?.Date
            : BlockHelpers.Number( filter["WithinDays"] ) > 0 ? DateTime.Now.AddDays( -BlockHelpers.Number( filter["WithinDays"] ) ) : null;
        var end = BlockHelpers.Flag( filter["UseCustomDateRange"] ) ? NotesHelpers.Date( filter["DateRangeEnd"] )?.Date.AddDays( 1 ) : null;
        var before = NotesHelpers.Date( options["BeforeDate"] )?.Date;

        var notes = NotesHelpers.Items( context.Data, "Notes" )
            .Where( n => IsAuthor( context, n ) )
            .Where( n => !( showLinked || showStandalone ) || ( n["EntityGuid"] != null ? showLinked : showStandalone ) )
            .Where( n => types.Count == 0 || types.Contains( BlockHelpers.AsGuid( n["NoteTypeGuid"] ) ) )
            .Where( n => ( start == null || NotesHelpers.Date( n["CreatedDateTime"] ) >= start ) && ( end == null || NotesHelpers.Date( n["CreatedDateTime"] ) < end ) )
            .Where( n => before == null || NotesHelpers.Date( n["CreatedDateTime"] ) < before )
            .OrderByDescending( n => NotesHelpers.Date( n["CreatedDateTime"] ) )
            .Skip( before == null ? Math.Max( BlockHelpers.Number( options["Index"] ), 0 ) : 0 )
            .ToList();
        var page = notes.Take( options["Count"] == null ? 50 : Math.Max( BlockHelpers.Number( options["Count"] ), 1 ) ).ToList();

        if ( page.Count > 0 && BlockHelpers.Flag( context.Block["ConfigurationValues"]?["GroupNotesByDate"] ) )
        {
            var lastDay = NotesHelpers.Date( page[^1]["CreatedDateTime"] )?.Date;
            page.AddRange( notes.Skip( page.Count ).TakeWhile( n => NotesHelpers.Date( n["CreatedDateTime"] )?.Date == lastDay ) );
        }

        return new JsonObject
        {
            ["Notes"] = new JsonArray( page.Select( n => ( JsonNode ) NoteItem( context, n ) ).ToArray() ),
            ["HasMore"] = notes.Count > page.Count
        };
    }

    /// <summary>
    /// Builds the <c>NoteItemBag</c> of a note, its <c>Template</c> being <c>Settings.NoteTemplate</c> merged with it as <c>Note</c>.
    /// </summary>
    private static JsonObject NoteItem( BlockActionContext context, JsonObject note )
    {
        var type = NoteType( context.Data, note );
        var entityType = EntityType( context.Data, type );
        var entity = Entity( context.Data, entityType, note["EntityGuid"] );
        var person = NotesHelpers.Same( entityType?["List"], "People" ) ? entity : null;
        var bag = new JsonObject
        {
            ["Guid"] = note["Guid"]?.DeepClone(),
            ["Id"] = note["Id"]?.DeepClone(),
            ["EntityId"] = entity?["Id"]?.DeepClone() ?? entity?["PersonId"]?.DeepClone(),
            ["EntityGuid"] = note["EntityGuid"]?.DeepClone(),
            ["EntityName"] = person != null ? NotesHelpers.FullName( person ) : entity?["Name"]?.DeepClone() ?? entity?["Note"]?.DeepClone(),
            ["NoteText"] = note["Text"]?.DeepClone(),
            ["NoteTypeName"] = type?["Name"]?.DeepClone(),
            ["EntityTypeName"] = entityType?["Name"]?.DeepClone(),
            ["NoteTypeGuid"] = note["NoteTypeGuid"]?.DeepClone(),
            ["NoteTypeId"] = type?["Id"]?.DeepClone() ?? 0,
            ["NoteTypeColor"] = type?["Color"]?.DeepClone(),
            ["CreatedDateTime"] = note["CreatedDateTime"]?.DeepClone(),
            ["NoteTypeEntityTypeId"] = entityType?["Id"]?.DeepClone() ?? 0,
            ["NoteTypeEntityTypeGuid"] = entityType?["Guid"]?.DeepClone(),
            ["IsAlert"] = BlockHelpers.Flag( note["IsAlert"] ),
            ["IsPrivateNote"] = BlockHelpers.Flag( note["IsPrivate"] ),
            ["PhotoUrl"] = ( person ?? context.Person )?["PhotoUrl"]?.DeepClone()
        };

        bag["Template"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["NoteTemplate"] ), new JsonObject { ["Note"] = bag.DeepClone() } );

        return bag;
    }

    /// <summary>
    /// Builds the <c>Note</c> bag of the Notes block for a note.
    /// </summary>
    private static JsonObject NoteBag( BlockActionContext context, JsonObject note )
    {
        var author = NotesHelpers.Person( context.Data, note["AuthorPersonGuid"] );
        var canEdit = IsAuthor( context, note );

        return new JsonObject
        {
            ["Guid"] = note["Guid"]?.DeepClone(),
            ["NoteTypeGuid"] = note["NoteTypeGuid"]?.DeepClone(),
            ["Text"] = note["Text"]?.DeepClone(),
            ["Name"] = NotesHelpers.FullName( author ),
            ["PhotoUrl"] = author?["PhotoUrl"]?.DeepClone(),
            ["Date"] = NotesHelpers.OffsetText( note["CreatedDateTime"] ),
            ["ReplyCount"] = EntityNotes( context, note["Guid"] ).Count(),
            ["IsAlert"] = BlockHelpers.Flag( note["IsAlert"] ),
            ["IsPrivate"] = BlockHelpers.Flag( note["IsPrivate"] ),
            ["CanDelete"] = canEdit || NotesHelpers.IsAdministrator( context ),
            ["CanEdit"] = canEdit,
            ["CanReply"] = context.Person != null && BlockHelpers.Flag( NoteType( context.Data, note )?["AllowsReplies"] )
        };
    }

    /// <summary>
    /// Gets the notes the person sees on the block's entity under a parent note (top-level notes when null):
    /// of the block's note types (<c>Settings.NoteTypeGuids</c>), not private unless theirs; pinned first, then newest first.
    /// </summary>
    private static IEnumerable<JsonObject> EntityNotes( BlockActionContext context, JsonNode parentNoteGuid )
    {
        var typeGuids = BlockHelpers.Settings( context )["NoteTypeGuids"] as JsonArray ?? new JsonArray();
        var entityGuid = EntityGuid( context );

        return NotesHelpers.Items( context.Data, "Notes" )
            .Where( n => NotesHelpers.Same( n["EntityGuid"], entityGuid ) && entityGuid != null && NotesHelpers.Same( n["ParentNoteGuid"], parentNoteGuid ) )
            .Where( n => typeGuids.Any( g => NotesHelpers.Same( g, n["NoteTypeGuid"] ) ) && ( !BlockHelpers.Flag( n["IsPrivate"] ) || IsAuthor( context, n ) ) )
            .OrderByDescending( n => BlockHelpers.Flag( n["IsPinned"] ) )
            .ThenByDescending( n => NotesHelpers.Date( n["CreatedDateTime"] ) );
    }

    /// <summary>
    /// Gets a note the person sees on the block's entity, or null.
    /// </summary>
    private static JsonObject VisibleNote( BlockActionContext context, JsonNode noteGuid )
    {
        var note = NotesHelpers.Find( context.Data, "Notes", noteGuid );

        return note != null && EntityNotes( context, note["ParentNoteGuid"] ).Contains( note ) ? note : null;
    }

    /// <summary>
    /// Gets the entity the Notes block shows notes on: page parameter <c>PersonGuid</c>, else <c>Settings.EntityGuid</c>.
    /// </summary>
    private static JsonNode EntityGuid( BlockActionContext context )
    {
        return context.PageParameters.TryGetValue( "PersonGuid", out var personGuid ) ? personGuid : BlockHelpers.Settings( context )["EntityGuid"]?.DeepClone();
    }

    /// <summary>
    /// Gets the block's note types the person may choose (<c>List&lt;NoteType&gt;</c> of the Notes block).
    /// </summary>
    private static JsonArray EditableNoteTypes( BlockActionContext context )
    {
        var typeGuids = BlockHelpers.Settings( context )["NoteTypeGuids"] as JsonArray ?? new JsonArray();
        var types = context.Person == null ? Enumerable.Empty<JsonObject>() : NoteTypes( context.Data ).Where( t => typeGuids.Any( g => NotesHelpers.Same( g, t["Guid"] ) ) );

        return new JsonArray( types.Select( t => ( JsonNode ) new JsonObject
        {
            ["Guid"] = t["Guid"]?.DeepClone(),
            ["Name"] = t["Name"]?.DeepClone(),
            ["UserSelectable"] = BlockHelpers.Flag( t["UserSelectable"] ),
            ["IsMentionEnabled"] = BlockHelpers.Flag( t["IsMentionEnabled"] )
        } ).ToArray() );
    }

    /// <summary>
    /// Tells whether the signed-in person wrote the note.
    /// </summary>
    private static bool IsAuthor( BlockActionContext context, JsonObject note ) => context.Person != null && NotesHelpers.Same( note["AuthorPersonGuid"], context.Person["PersonGuid"] );

    /// <summary>
    /// Gets the note types.
    /// </summary>
    private static IEnumerable<JsonObject> NoteTypes( RockData data ) => NotesHelpers.Items( data, "NoteTypes" );

    /// <summary>
    /// Gets the type of a note.
    /// </summary>
    private static JsonObject NoteType( RockData data, JsonObject note ) => NotesHelpers.Find( data, "NoteTypes", note["NoteTypeGuid"] );

    /// <summary>
    /// Gets the entity type of a note type.
    /// </summary>
    private static JsonObject EntityType( RockData data, JsonObject noteType ) => noteType == null ? null : NotesHelpers.Find( data, "EntityTypes", noteType["EntityTypeGuid"] );

    /// <summary>
    /// Gets an entity from the list its type names (<c>People</c> or a stored list), found by the type's <c>Key</c>.
    /// </summary>
    internal static JsonObject Entity( RockData data, JsonObject entityType, JsonNode entityGuid )
    {
        if ( entityType?["List"] == null || entityGuid == null )
        {
            return null;
        }

        return NotesHelpers.Same( entityType["List"], "People" )
            ? data.FindPerson( ( string ) entityType["Key"], BlockHelpers.Text( entityGuid ) )
            : NotesHelpers.Find( data, ( string ) entityType["List"], entityGuid, ( string ) entityType["Key"] );
    }
}
