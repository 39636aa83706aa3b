// Stands in for the server's communication endpoints beside the block actions: the real-time hub the SMS blocks
// listen on (the wire protocol of stubs/Rock.RealTime.Client: hub "/realtime", JoinTopic, InvokeTopic, TopicMessage),
// the notification badge count, file uploads and downloads, and an SMS webhook where a person's text arrives.
// Program.cs wires them: builder.Services.AddSignalR(); and CommunicationEndpoints.Map( app, data );
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.SignalR;
using RockServer.Blocks;

namespace RockServer;

/// <summary>
/// The real-time hub: a connection joins the SMS topic and then listens to the numbers its person may use
/// (<c>joinSmsNumber</c> / <c>leaveSmsNumber</c> with the number's guid).
/// </summary>
public class CommunicationHub : Hub
{
    /// <summary>
    /// Gets or sets the server's data.
    /// </summary>
    internal static RockData Data { get; set; }

    /// <summary>
    /// Gets the name of the connection group that listens to a number.
    /// </summary>
    /// <param name="numberGuid">The number's guid.</param>
    /// <returns>The group name.</returns>
    public static string GroupOf( string numberGuid ) => $"sms:{( Guid.TryParse( numberGuid, out var guid ) ? guid : Guid.Empty )}";

    /// <summary>
    /// Joins a topic; only the SMS topic is known.
    /// </summary>
    /// <param name="topicIdentifier">The topic's identifier.</param>
    /// <returns>A task.</returns>
    public Task JoinTopic( string topicIdentifier )
    {
        return topicIdentifier == SmsNumbers.Topic ? Task.CompletedTask : throw new HubException( "Unknown topic." );
    }

    /// <summary>
    /// Runs a server method of the SMS topic for the connection's signed-in person (the <c>.ROCK</c> cookie).
    /// </summary>
    /// <param name="topicIdentifier">The topic's identifier.</param>
    /// <param name="methodName">joinSmsNumber or leaveSmsNumber.</param>
    /// <param name="args">The number's guid.</param>
    /// <returns>A task.</returns>
    public Task InvokeTopic( string topicIdentifier, string methodName, JsonElement[] args )
    {
        var numberGuid = args.Length > 0 ? args[0].ToString() : null;
        bool allowed;

        lock ( Data )
        {
            var person = Data.FindPersonByToken( Context.GetHttpContext()?.Request.Cookies[".ROCK"] );
            allowed = SmsNumbers.Authorized( Data, person ).Any( n => GroupOf( BlockHelpers.Text( n["Guid"] ) ) == GroupOf( numberGuid ) );
        }

        if ( topicIdentifier != SmsNumbers.Topic || !allowed )
        {
            throw new HubException( "You may not listen to this phone number." );
        }

        return methodName.ToLowerInvariant() switch
        {
            "joinsmsnumber" => Groups.AddToGroupAsync( Context.ConnectionId, GroupOf( numberGuid ) ),
            "leavesmsnumber" => Groups.RemoveFromGroupAsync( Context.ConnectionId, GroupOf( numberGuid ) ),
            _ => throw new HubException( $"Unknown method {methodName}." )
        };
    }
}

/// <summary>
/// Maps the communication endpoints that are not block actions.
/// </summary>
public static class CommunicationEndpoints
{
    /// <summary>
    /// Maps the hub, the badge count, the uploads, the downloads and the SMS webhook.
    /// </summary>
    /// <param name="app">The web application (SignalR added to its services).</param>
    /// <param name="data">The server's data.</param>
    public static void Map( WebApplication app, RockData data )
    {
        CommunicationHub.Data = data;
        app.MapHub<CommunicationHub>( "/realtime" );

        // The signed-in person's unread notification messages, as a JSON number.
        app.MapGet( "/api/NotificationMessages/MyMessages/BadgeCount", ( HttpRequest request ) =>
        {
            lock ( data )
            {
                var person = data.FindPersonByToken( request.Cookies[".ROCK"] );

                return person == null
                    ? BlockActions.Error( 401, "You must be signed in to do this." )
                    : BlockActions.Json( CommunicationActions.Messages( data, person ).Count( m => !BlockHelpers.Flag( m["IsRead"] ) ) );
            }
        } );

        // A signed-in person's upload (multipart field "file"); answers { Guid, FileName }.
        foreach ( var path in new[] { "/FileUploader.ashx", "/ImageUploader.ashx" } )
        {
            app.MapPost( path, async ( HttpRequest request ) =>
            {
                var file = request.HasFormContentType ? ( await request.ReadFormAsync() ).Files["file"] : null;
                using var body = new MemoryStream();

                if ( file != null )
                {
                    await file.CopyToAsync( body );
                }

                lock ( data )
                {
                    if ( data.FindPersonByToken( request.Cookies[".ROCK"] ) == null )
                    {
                        return BlockActions.Error( 403, "You must be signed in to upload files." );
                    }

                    if ( file == null || body.Length == 0 )
                    {
                        return BlockActions.Error( 400, "No file was sent." );
                    }

                    var guid = Guid.NewGuid().ToString();

                    data.Table( "BinaryFiles" )[guid] = new JsonObject
                    {
                        ["Guid"] = guid,
                        ["FileName"] = file.FileName,
                        ["ContentType"] = file.ContentType,
                        ["IsTemporary"] = request.Query["isTemporary"].ToString().Equals( "true", StringComparison.OrdinalIgnoreCase ),
                        ["Data"] = Convert.ToBase64String( body.ToArray() )
                    };

                    return BlockActions.Json( new JsonObject { ["Guid"] = guid, ["FileName"] = file.FileName } );
                }
            } );
        }

        foreach ( var path in new[] { "/GetFile.ashx", "/GetImage.ashx" } )
        {
            app.MapGet( path, ( Guid guid ) =>
            {
                lock ( data )
                {
                    var file = data.Table( "BinaryFiles" )[guid.ToString()];

                    return file == null ? Results.NotFound() : Results.File( Convert.FromBase64String( ( string ) file["Data"] ), ( string ) file["ContentType"] ?? "application/octet-stream", ( string ) file["FileName"] );
                }
            } );
        }

        // A text from a person's mobile phone (form From, To, Body) arrives at one of the SMS numbers:
        // stored as an unread message and told to the app connections listening to that number.
        app.MapPost( "/Webhooks/Sms.ashx", async ( HttpContext http ) =>
        {
            var form = await http.Request.ReadFormAsync();

            lock ( data )
            {
                var number = data.List( "SmsPhoneNumbers" ).FirstOrDefault( n => SamePhone( ( string ) n["ContactKey"], form["To"] ) || SamePhone( ( string ) n["PhoneNumber"], form["To"] ) );
                var person = data.People.Select( p => p.AsObject() ).FirstOrDefault( p => SamePhone( BlockHelpers.Text( p["MobilePhone"] ), form["From"] ) );

                if ( number == null || person == null || string.IsNullOrWhiteSpace( form["Body"] ) )
                {
                    return BlockActions.Error( 400, "The number, the sender or the text is not known." );
                }

                var conversation = SmsNumbers.Conversations( number ).FirstOrDefault( c => ( string ) c["PersonGuid"] == ( string ) person["PersonGuid"] );

                if ( conversation == null )
                {
                    conversation = new JsonObject { ["PersonGuid"] = person["PersonGuid"]?.DeepClone() };
                    SmsNumbers.Array( number, "Conversations" ).Add( conversation );
                }

                var message = new JsonObject
                {
                    ["MessageKey"] = Guid.NewGuid().ToString(),
                    ["IsOutbound"] = false,
                    ["Message"] = form["Body"].ToString(),
                    ["MessageDateTime"] = DateTimeOffset.UtcNow.ToString( "o" ),
                    ["IsRead"] = false
                };

                SmsNumbers.Messages( conversation ).Add( message );

                var bag = SmsNumbers.Bag( data, http, number, conversation, message );

                SmsNumbers.Tell( http.RequestServices, number, "NewSmsMessage", bag );

                return BlockActions.Json( bag );
            }
        } );
    }

    /// <summary>
    /// Tells whether two phone numbers are the same: their digits match, one allowing a country code before the other.
    /// </summary>
    private static bool SamePhone( string a, string b )
    {
        var x = new string( ( a ?? string.Empty ).Where( char.IsDigit ).ToArray() );
        var y = new string( ( b ?? string.Empty ).Where( char.IsDigit ).ToArray() );

        return x.Length >= 7 && y.Length >= 7 && ( x.EndsWith( y ) || y.EndsWith( x ) );
    }
}
