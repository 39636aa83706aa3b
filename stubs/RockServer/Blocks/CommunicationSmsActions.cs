// Stands in for the server side of SmsConversationList (E16DC868-101F-4944-BE6C-29D858D9821D) and SmsConversation
// (4ef4250e-2d22-426c-adac-571c1301d18e), over the SMS numbers of Data/connection.json: each number keeps its
// conversations, one per person, with their messages. Nothing is sent outside.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;

namespace RockServer.Blocks;

/// <summary>
/// The actions of the SMS inbox and of one SMS conversation. A conversation key is
/// "<c>{number guid}_{person guid}</c>". Messages sent or read are told to the app through the real-time hub.
/// </summary>
public static class CommunicationSmsActions
{
    private const string ListBlockType = "E16DC868-101F-4944-BE6C-29D858D9821D";

    private const string ConversationBlockType = "4ef4250e-2d22-426c-adac-571c1301d18e";

    private const int MessageCount = 20;

    /// <summary>
    /// Answers the SMS numbers the signed-in person may use (<c>List&lt;PhoneNumberBag { Guid, ContactKey, PhoneNumber, Description }&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ListBlockType, "GetPhoneNumbers" )]
    public static IResult GetPhoneNumbers( BlockActionContext context )
    {
        return context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Json( new JsonArray( SmsNumbers.Authorized( context ).Select( n => new JsonObject
        {
            ["Guid"] = n["Guid"]?.DeepClone(),
            ["ContactKey"] = n["ContactKey"]?.DeepClone(),
            ["PhoneNumber"] = n["PhoneNumber"]?.DeepClone(),
            ["Description"] = n["Description"]?.DeepClone()
        } ).ToArray() ) );
    }

    /// <summary>
    /// Answers the conversations of the number <c>PhoneNumberGuid</c>, newest first, each as its latest message
    /// (<c>List&lt;ConversationMessageBag&gt;</c>; <c>IsRead</c> false while a message from the person is unread).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ListBlockType, "GetConversations" )]
    public static IResult GetConversations( BlockActionContext context )
    {
        var number = SmsNumbers.Authorized( context ).FirstOrDefault( n => BlockHelpers.AsGuid( n["Guid"] ) == BlockHelpers.AsGuid( context.Body["PhoneNumberGuid"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( number == null )
        {
            return context.Body["PhoneNumberGuid"] == null ? BlockActions.Json( new JsonArray() ) : BlockActions.Error( 401, "You may not use this phone number." );
        }

        var latest = SmsNumbers.Conversations( number ).Where( c => SmsNumbers.Messages( c ).Count > 0 ).Select( c =>
        {
            var bag = SmsNumbers.Bag( context.Data, context.Http, number, c, SmsNumbers.Messages( c ).Select( m => m.AsObject() ).MaxBy( m => Connections.Date( m["MessageDateTime"] ) ) );

            bag["IsRead"] = SmsNumbers.Messages( c ).All( m => BlockHelpers.Flag( m["IsOutbound"] ) || BlockHelpers.Flag( m["IsRead"] ) );

            return bag;
        } );

        return BlockActions.Json( new JsonArray( latest.OrderByDescending( b => Connections.Date( b["MessageDateTime"] ) ).ToArray() ) );
    }

    /// <summary>
    /// Answers the conversation of the number <c>RockPhoneNumberGuid</c> with the person <c>PersonGuid</c>
    /// (started when new) with its latest messages and the snippets (<c>ConversationDetailBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ConversationBlockType, "GetConversationDetails" )]
    public static IResult GetConversationDetails( BlockActionContext context )
    {
        var number = SmsNumbers.Authorized( context ).FirstOrDefault( n => BlockHelpers.AsGuid( n["Guid"] ) == BlockHelpers.AsGuid( context.Body["RockPhoneNumberGuid"] ) );
        var person = context.Data.FindPerson( "PersonGuid", BlockHelpers.AsGuid( context.Body["PersonGuid"] )?.ToString() );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( number == null || person == null )
        {
            return BlockActions.Error( number == null ? 401 : 404, number == null ? "You may not use this phone number." : "The person was not found." );
        }

        if ( string.IsNullOrWhiteSpace( BlockHelpers.Text( person["MobilePhone"] ) ) )
        {
            return BlockActions.Error( 400, "This person has no mobile phone number." );
        }

        var conversation = SmsNumbers.Conversations( number ).FirstOrDefault( c => ( string ) c["PersonGuid"] == ( string ) person["PersonGuid"] );

        if ( conversation == null )
        {
            conversation = new JsonObject { ["PersonGuid"] = person["PersonGuid"]?.DeepClone(), ["Messages"] = new JsonArray() };
            SmsNumbers.Array( number, "Conversations" ).Add( conversation );
        }

        var snippets = context.Data.List( "SmsSnippets" )
            .Where( s => s["OwnerPersonGuid"] == null || ( string ) s["OwnerPersonGuid"] == ( string ) context.Person["PersonGuid"] )
            .Select( s => ( JsonNode ) new JsonObject { ["Value"] = s["Guid"]?.DeepClone(), ["Text"] = s["Text"]?.DeepClone(), ["Category"] = s["OwnerPersonGuid"] == null ? "Shared" : "Personal" } );

        return BlockActions.Json( new JsonObject
        {
            ["ConversationKey"] = SmsNumbers.Key( number, conversation ),
            ["PersonGuid"] = person["PersonGuid"]?.DeepClone(),
            ["FullName"] = Connections.FullName( person ),
            ["IsNamelessPerson"] = false,
            ["PhoneNumber"] = person["MobilePhone"]?.DeepClone(),
            ["PhotoUrl"] = person["PhotoUrl"]?.DeepClone(),
            ["Messages"] = Latest( context, number, conversation, DateTimeOffset.MaxValue ),
            ["Snippets"] = new JsonArray( snippets.ToArray() )
        } );
    }

    /// <summary>
    /// Answers the latest messages of <c>ConversationKey</c> sent before <c>BeforeDateTime</c> (<c>List&lt;ConversationMessageBag&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ConversationBlockType, "GetMessages" )]
    public static IResult GetMessages( BlockActionContext context )
    {
        var before = Connections.Date( context.Body["BeforeDateTime"] );

        return WithConversation( context, ( number, conversation ) => BlockActions.Json( Latest( context, number, conversation, before == DateTimeOffset.MinValue ? DateTimeOffset.MaxValue : before ) ) );
    }

    /// <summary>
    /// Answers the text of the snippet <c>SnippetGuid</c> merged with the person <c>PersonGuid</c> (a string).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ConversationBlockType, "ResolveSnippetText" )]
    public static IResult ResolveSnippetText( BlockActionContext context )
    {
        var snippet = context.Data.List( "SmsSnippets" ).FirstOrDefault( s => BlockHelpers.AsGuid( s["Guid"] ) == BlockHelpers.AsGuid( context.Body["SnippetGuid"] )
            && ( s["OwnerPersonGuid"] == null || ( string ) s["OwnerPersonGuid"] == ( string ) context.Person?["PersonGuid"] ) );
        var person = context.Data.FindPerson( "PersonGuid", BlockHelpers.AsGuid( context.Body["PersonGuid"] )?.ToString() );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( snippet == null )
        {
            return BlockActions.Error( 404, "The snippet was not found." );
        }

        var fields = BlockHelpers.MergeFields( context );

        fields["Person"] = person == null ? null : context.Data.ToMobilePerson( person, null );

        return BlockActions.Json( BlockHelpers.Merge( BlockHelpers.Text( snippet["Text"] ), fields ) );
    }

    /// <summary>
    /// Adds the message <c>Message</c> (with the uploaded files <c>Attachments</c>) from the signed-in person to
    /// <c>ConversationKey</c>; tells the number's listeners and answers the message (<c>ConversationMessageBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ConversationBlockType, "SendMessage" )]
    public static IResult SendMessage( BlockActionContext context )
    {
        var text = BlockHelpers.Text( context.Body["Message"] ) ?? string.Empty;
        var files = ( context.Body["Attachments"] as JsonArray ?? new JsonArray() ).Select( g => context.Data.Table( "BinaryFiles" )[BlockHelpers.AsGuid( g )?.ToString() ?? string.Empty] ).ToList();

        return WithConversation( context, ( number, conversation ) =>
        {
            if ( text.Trim().Length == 0 && files.Count == 0 || files.Contains( null ) )
            {
                return BlockActions.Error( 400, files.Contains( null ) ? "The attachment was not found." : "A message is required." );
            }

            var message = new JsonObject
            {
                ["MessageKey"] = Guid.NewGuid().ToString(),
                ["IsOutbound"] = true,
                ["SenderPersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["Message"] = text,
                ["MessageDateTime"] = DateTimeOffset.UtcNow.ToString( "o" ),
                ["IsRead"] = true,
                ["Attachments"] = new JsonArray( files.Select( f => ( JsonNode ) new JsonObject { ["Guid"] = f["Guid"]?.DeepClone(), ["FileName"] = f["FileName"]?.DeepClone() } ).ToArray() )
            };

            SmsNumbers.Messages( conversation ).Add( message );

            var bag = SmsNumbers.Bag( context.Data, context.Http, number, conversation, message );

            SmsNumbers.Tell( context.Http.RequestServices, number, "NewSmsMessage", bag );

            return BlockActions.Json( bag );
        } );
    }

    /// <summary>
    /// Marks the messages of <c>ConversationKey</c> read and tells the number's listeners.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ConversationBlockType, "MarkConversationAsRead" )]
    public static IResult MarkConversationAsRead( BlockActionContext context )
    {
        return WithConversation( context, ( number, conversation ) =>
        {
            foreach ( var message in SmsNumbers.Messages( conversation ) )
            {
                message["IsRead"] = true;
            }

            SmsNumbers.Tell( context.Http.RequestServices, number, "ConversationMarkedAsRead", SmsNumbers.Key( number, conversation ) );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Runs an action on the conversation <c>ConversationKey</c> of a number the signed-in person may use.
    /// </summary>
    private static IResult WithConversation( BlockActionContext context, Func<JsonObject, JsonObject, IResult> action )
    {
        var (number, conversation) = SmsNumbers.Find( context.Data, BlockHelpers.Text( context.Body["ConversationKey"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( conversation == null )
        {
            return BlockActions.Error( 404, "The conversation was not found." );
        }

        return SmsNumbers.Authorized( context ).Contains( number ) ? action( number, conversation ) : BlockActions.Error( 401, "You may not use this phone number." );
    }

    /// <summary>
    /// Builds the latest messages of a conversation sent before a date, oldest first.
    /// </summary>
    private static JsonArray Latest( BlockActionContext context, JsonObject number, JsonObject conversation, DateTimeOffset before )
    {
        var messages = SmsNumbers.Messages( conversation ).Select( m => m.AsObject() )
            .Where( m => Connections.Date( m["MessageDateTime"] ) < before )
            .OrderByDescending( m => Connections.Date( m["MessageDateTime"] ) ).Take( MessageCount ).Reverse();

        return new JsonArray( messages.Select( m => ( JsonNode ) SmsNumbers.Bag( context.Data, context.Http, number, conversation, m ) ).ToArray() );
    }
}

/// <summary>
/// The SMS numbers (<c>SmsPhoneNumbers</c>: <c>Guid, ContactKey, PhoneNumber, Description, AuthorizedPersonGuids,
/// Conversations [ { PersonGuid, Messages } ]</c>) shared by the SMS actions and the server's SMS endpoints.
/// </summary>
internal static class SmsNumbers
{
    /// <summary>
    /// The real-time topic the app joins for SMS messages.
    /// </summary>
    public const string Topic = "Rock.RealTime.Topics.ConversationParticipantTopic";

    /// <summary>
    /// Gets the numbers the signed-in person may use.
    /// </summary>
    public static IEnumerable<JsonObject> Authorized( BlockActionContext context ) => Authorized( context.Data, context.Person );

    /// <summary>
    /// Gets the numbers a person may use.
    /// </summary>
    public static IEnumerable<JsonObject> Authorized( RockData data, JsonObject person )
    {
        return data.List( "SmsPhoneNumbers" ).Where( n => person != null && Array( n, "AuthorizedPersonGuids" ).Any( g => ( string ) g == ( string ) person["PersonGuid"] ) );
    }

    /// <summary>
    /// Gets a list of an object, adding it empty when missing.
    /// </summary>
    public static JsonArray Array( JsonObject item, string name ) => ( item[name] ??= new JsonArray() ).AsArray();

    /// <summary>
    /// Gets the conversations of a number.
    /// </summary>
    public static IEnumerable<JsonObject> Conversations( JsonObject number ) => Array( number, "Conversations" ).Select( c => c.AsObject() );

    /// <summary>
    /// Gets the messages of a conversation.
    /// </summary>
    public static JsonArray Messages( JsonObject conversation ) => Array( conversation, "Messages" );

    /// <summary>
    /// Gets the key of a conversation.
    /// </summary>
    public static string Key( JsonObject number, JsonObject conversation ) => $"{number["Guid"]}_{conversation["PersonGuid"]}";

    /// <summary>
    /// Finds a conversation and its number by the conversation key.
    /// </summary>
    public static (JsonObject Number, JsonObject Conversation) Find( RockData data, string key )
    {
        return data.List( "SmsPhoneNumbers" ).SelectMany( n => Conversations( n ).Select( c => (n, c) ) ).FirstOrDefault( x => Key( x.n, x.c ) == key );
    }

    /// <summary>
    /// Builds a message as the app reads it (<c>ConversationMessageBag</c>), its attachments linked on this server.
    /// </summary>
    public static JsonObject Bag( RockData data, HttpContext http, JsonObject number, JsonObject conversation, JsonObject message )
    {
        var person = data.FindPerson( "PersonGuid", ( string ) conversation["PersonGuid"] );
        var sender = data.FindPerson( "PersonGuid", BlockHelpers.Text( message["SenderPersonGuid"] ) );
        var server = $"{http.Request.Scheme}://{http.Request.Host}";

        return new JsonObject
        {
            ["MessageKey"] = message["MessageKey"]?.DeepClone(),
            ["ConversationKey"] = Key( number, conversation ),
            ["ContactKey"] = person?["MobilePhone"]?.DeepClone(),
            ["RockContactKey"] = number["ContactKey"]?.DeepClone(),
            ["PersonGuid"] = conversation["PersonGuid"]?.DeepClone(),
            ["FullName"] = Connections.FullName( person ),
            ["IsNamelessPerson"] = false,
            ["PhotoUrl"] = person?["PhotoUrl"]?.DeepClone(),
            ["MessageDateTime"] = message["MessageDateTime"]?.DeepClone(),
            ["IsRead"] = BlockHelpers.Flag( message["IsRead"] ),
            ["IsOutbound"] = BlockHelpers.Flag( message["IsOutbound"] ),
            ["OutboundSenderFullName"] = Connections.FullName( sender ),
            ["Message"] = message["Message"]?.DeepClone(),
            ["Attachments"] = new JsonArray( Array( message, "Attachments" ).Select( a => ( JsonNode ) new JsonObject
            {
                ["FileName"] = a["FileName"]?.DeepClone(),
                ["Url"] = $"{server}/GetFile.ashx?guid={a["Guid"]}",
                ["ThumbnailUrl"] = $"{server}/GetFile.ashx?guid={a["Guid"]}"
            } ).ToArray() )
        };
    }

    /// <summary>
    /// Sends a message of the SMS topic to the app connections that joined a number, when the real-time hub runs.
    /// </summary>
    public static void Tell( IServiceProvider services, JsonObject number, string messageName, JsonNode argument )
    {
        var hub = services.GetService<IHubContext<CommunicationHub>>();

        _ = hub?.Clients.Group( CommunicationHub.GroupOf( BlockHelpers.Text( number["Guid"] ) ) ).SendAsync( "TopicMessage", Topic, messageName, new object[] { argument.DeepClone() } );
    }
}
