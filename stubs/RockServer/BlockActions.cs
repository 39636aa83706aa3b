// Stands in for the server's block-action endpoints: finds the block, reads the request and runs the handler for its block type and action.
using System.Reflection;
using System.Text.Json.Nodes;

namespace RockServer;

/// <summary>
/// Marks a static method <c>IResult Name( BlockActionContext context )</c> as the handler of
/// one action of one block type (the action <c>*</c> takes the actions no other handler takes).
/// Handlers are found by this attribute; a new handler needs no other registration.
/// </summary>
[AttributeUsage( AttributeTargets.Method, AllowMultiple = true )]
public class BlockActionAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="BlockActionAttribute"/> class.
    /// </summary>
    /// <param name="blockTypeGuid">The block type guid (the app's <c>[BlockTypeGuid]</c>).</param>
    /// <param name="actionName">The action name the app posts.</param>
    public BlockActionAttribute( string blockTypeGuid, string actionName )
    {
        Key = BlockActions.KeyOf( Guid.Parse( blockTypeGuid ), actionName );
    }

    /// <summary>
    /// Gets the dispatch key (block type guid and action name).
    /// </summary>
    public string Key { get; }
}

/// <summary>
/// What a block-action handler gets: the data, the block, the request body and the page parameters.
/// </summary>
public class BlockActionContext
{
    /// <summary>
    /// Gets or sets the server's data.
    /// </summary>
    public RockData Data { get; set; }

    /// <summary>
    /// Gets or sets the HTTP context of the request.
    /// </summary>
    public HttpContext Http { get; set; }

    /// <summary>
    /// Gets or sets the action name the app posted.
    /// </summary>
    public string Action { get; set; }

    /// <summary>
    /// Gets or sets the block of the package the action was posted to.
    /// </summary>
    public JsonObject Block { get; set; }

    /// <summary>
    /// Gets or sets the JSON body, its keys matched without regard to case, without <c>__context</c>.
    /// </summary>
    public JsonObject Body { get; set; }

    /// <summary>
    /// Gets or sets the page parameters (from <c>__context.PageParameters</c> or the query string).
    /// </summary>
    public Dictionary<string, string> PageParameters { get; set; }

    /// <summary>
    /// Gets or sets the signed-in person (from the <c>.ROCK</c> cookie), or null.
    /// </summary>
    public JsonObject Person { get; set; }
}

/// <summary>
/// The dispatch table of the block actions.
/// </summary>
public static class BlockActions
{
    private static readonly Dictionary<string, Func<BlockActionContext, IResult>> Handlers = typeof( BlockActions ).Assembly.GetTypes()
        .SelectMany( t => t.GetMethods( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static ) )
        .SelectMany( m => m.GetCustomAttributes<BlockActionAttribute>().Select( a => ( a.Key, Method: m ) ) )
        .ToDictionary( x => x.Key, x => x.Method.CreateDelegate<Func<BlockActionContext, IResult>>() );

    /// <summary>
    /// Gets the dispatch key of an action of a block type.
    /// </summary>
    /// <param name="blockTypeGuid">The block type guid.</param>
    /// <param name="actionName">The action name.</param>
    /// <returns>The key.</returns>
    public static string KeyOf( Guid blockTypeGuid, string actionName ) => $"{blockTypeGuid:D}/{actionName}".ToLowerInvariant();

    /// <summary>
    /// Answers a block action posted to <c>api/v2/BlockActions/…</c> or <c>api/blocks/action/…</c>.
    /// </summary>
    /// <param name="http">The HTTP context.</param>
    /// <param name="data">The server's data.</param>
    /// <param name="pageGuid">The page guid.</param>
    /// <param name="blockGuid">The block guid.</param>
    /// <param name="action">The action name.</param>
    /// <returns>The handler's answer, or an error <c>{ Code, Message }</c>.</returns>
    public static async Task<IResult> InvokeAsync( HttpContext http, RockData data, Guid pageGuid, Guid blockGuid, string action )
    {
        var text = await new StreamReader( http.Request.Body ).ReadToEndAsync();
        var body = string.IsNullOrWhiteSpace( text ) ? new JsonObject() : JsonNode.Parse( text, new JsonNodeOptions { PropertyNameCaseInsensitive = true } ) as JsonObject;

        if ( body == null )
        {
            return Error( 400, "The block action body must be a JSON object." );
        }

        var pageParameters = http.Request.Query.ToDictionary( q => q.Key, q => q.Value.ToString(), StringComparer.OrdinalIgnoreCase );

        if ( body["__context"]?["PageParameters"] is JsonObject contextParameters )
        {
            foreach ( var pair in contextParameters )
            {
                pageParameters[pair.Key] = pair.Value?.ToString();
            }
        }

        body.Remove( "__context" );

        lock ( data )
        {
            var block = data.FindBlock( pageGuid, blockGuid );

            if ( block == null )
            {
                return Error( 404, $"Block {blockGuid} was not found on page {pageGuid}." );
            }

            var blockTypeGuid = ( Guid? ) block["BlockTypeGuid"] ?? Guid.Empty;

            if ( !Handlers.TryGetValue( KeyOf( blockTypeGuid, action ), out var handler ) && !Handlers.TryGetValue( KeyOf( blockTypeGuid, "*" ), out handler ) )
            {
                return Error( 404, $"The block type {blockTypeGuid} has no action '{action}'." );
            }

            return handler( new BlockActionContext
            {
                Data = data,
                Http = http,
                Action = action,
                Block = block,
                Body = body,
                PageParameters = pageParameters,
                Person = data.FindPersonByToken( http.Request.Cookies[".ROCK"] )
            } );
        }
    }

    /// <summary>
    /// Answers JSON with status 200.
    /// </summary>
    /// <param name="node">The JSON to send.</param>
    /// <returns>The result.</returns>
    public static IResult Json( JsonNode node ) => Results.Content( node?.ToJsonString() ?? "null", "application/json" );

    /// <summary>
    /// Answers the error shape the app reads: <c>{ "Code", "Message" }</c>.
    /// </summary>
    /// <param name="status">The HTTP status code, also sent as the code.</param>
    /// <param name="message">The message shown to the user.</param>
    /// <returns>The result.</returns>
    public static IResult Error( int status, string message ) => Results.Content( new JsonObject { ["Code"] = status, ["Message"] = message }.ToJsonString(), "application/json", null, status );
}
