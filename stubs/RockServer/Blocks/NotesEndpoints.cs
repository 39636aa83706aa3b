// Stands in for the server's note editor control endpoint (the mention search, POST api/v2/Controls/NoteEditorMentionSearch)
// and the person search of the person picker (GET api/People/Search).
using System.Text.Json.Nodes;
using RockServer.Blocks;

namespace RockServer;

/// <summary>
/// The note editor's mention search (<c>POST api/v2/Controls/NoteEditorMentionSearch</c>) and the person
/// search (<c>GET api/People/Search</c>), outside the block actions.
/// </summary>
public static class NotesEndpoints
{
    /// <summary>
    /// Maps the mention search: <c>NoteEditorMentionSearchOptionsBag { Name }</c> to
    /// <c>{ Items: [{ Identifier, DisplayName, ImageUrl, Email, CampusName }] }</c>, the people (at most 10) whose
    /// names start with the words typed; a signed-in person may search.
    /// </summary>
    /// <param name="app">The web application.</param>
    /// <param name="data">The server's data.</param>
    public static void Map( IEndpointRouteBuilder app, RockData data )
    {
        app.MapPost( "/api/v2/Controls/NoteEditorMentionSearch", async ( HttpRequest request ) =>
        {
            var body = await JsonNode.ParseAsync( request.Body, new JsonNodeOptions { PropertyNameCaseInsensitive = true } ) as JsonObject;
            var words = ( BlockHelpers.Text( body?["Name"] ) ?? string.Empty ).Split( ' ', StringSplitOptions.RemoveEmptyEntries );

            lock ( data )
            {
                if ( data.FindPersonByToken( request.Cookies[".ROCK"] ) == null )
                {
                    return BlockHelpers.SignInRequired();
                }

                var people = Search( data, words );

                return BlockActions.Json( new JsonObject
                {
                    ["Items"] = new JsonArray( people.Select( p => ( JsonNode ) new JsonObject
                    {
                        ["Identifier"] = p["IdKey"]?.DeepClone(),
                        ["DisplayName"] = NotesHelpers.FullName( p ),
                        ["ImageUrl"] = ( string ) p["PhotoUrl"] ?? $"/photos/{p["PersonGuid"]}",
                        ["Email"] = p["Email"]?.DeepClone(),
                        ["CampusName"] = data.List( "Campuses" ).FirstOrDefault( c => NotesHelpers.Same( c["Guid"], p["CampusGuid"] ) )?["Name"]?.DeepClone()
                    } ).ToArray() )
                } );
            }
        } );

        app.MapGet( "/api/People/Search", ( HttpRequest request, string name ) =>
        {
            lock ( data )
            {
                if ( data.FindPersonByToken( request.Cookies[".ROCK"] ) == null )
                {
                    return BlockHelpers.SignInRequired();
                }

                return BlockActions.Json( new JsonArray( Search( data, ( name ?? string.Empty ).Split( new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries ) ).Select( p => ( JsonNode ) new JsonObject
                {
                    ["Id"] = p["PersonId"]?.DeepClone(),
                    ["Guid"] = p["PersonGuid"]?.DeepClone(),
                    ["PrimaryAliasGuid"] = p["PersonAliasGuid"]?.DeepClone(),
                    ["Name"] = NotesHelpers.FullName( p ),
                    ["IsActive"] = true,
                    ["ImageUrl"] = p["PhotoUrl"]?.DeepClone(),
                    ["Email"] = p["Email"]?.DeepClone(),
                    ["PhoneNumbers"] = new JsonArray( new[] { "Mobile", "Home" }.Where( t => p[t + "Phone"] != null ).Select( t => ( JsonNode ) new JsonObject { ["Type"] = t, ["Number"] = p[t + "Phone"]?.DeepClone() } ).ToArray() )
                } ).ToArray() ) );
            }
        } );
    }

    /// <summary>
    /// Gets the people (at most 10) whose first, nick or last name starts with each of the words.
    /// </summary>
    private static IEnumerable<JsonObject> Search( RockData data, string[] words )
    {
        return data.People.Select( p => p.AsObject() )
            .Where( p => words.Length > 0 && words.All( w => new[] { "FirstName", "NickName", "LastName" }.Any( k => ( ( string ) p[k] )?.StartsWith( w, StringComparison.OrdinalIgnoreCase ) == true ) ) )
            .Take( 10 );
    }
}
