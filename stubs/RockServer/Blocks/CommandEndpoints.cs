// Stands in for the server's REST endpoints the app's commands and content controls call
// (followings, prayed-for requests, entity sets, impersonation tokens, media watch interactions),
// and for the administrator's view of the records they store.
using System.Text.Json.Nodes;

namespace RockServer;

/// <summary>
/// The REST endpoints of the commands and content controls.
/// </summary>
public static class CommandEndpoints
{
    /// <summary>
    /// Maps the endpoints.
    /// </summary>
    /// <param name="app">The web application.</param>
    /// <param name="data">The server's data.</param>
    public static void Map( WebApplication app, RockData data )
    {
        // Follow (POST) or unfollow (DELETE) an entity: kept per person in the "Followings" table.
        app.MapMethods( "/api/Followings/{entityTypeId:int}/{entityId:int}", new[] { "POST", "DELETE" }, ( HttpRequest request, int entityTypeId, int entityId ) =>
        {
            lock ( data )
            {
                var person = data.FindPersonByToken( request.Cookies[".ROCK"] );

                if ( person == null )
                {
                    return BlockActions.Error( 401, "You must be signed in to follow." );
                }

                var purpose = request.Query["PurposeKey"].ToString();
                var key = $"{person["PersonGuid"]}/{entityTypeId}/{entityId}/{purpose}";
                var followings = data.Table( "Followings" );

                if ( request.Method == "DELETE" )
                {
                    followings.Remove( key );
                }
                else
                {
                    followings[key] = new JsonObject { ["PersonGuid"] = person["PersonGuid"].DeepClone(), ["EntityTypeId"] = entityTypeId, ["EntityId"] = entityId, ["PurposeKey"] = purpose };
                }

                return Results.Ok();
            }
        } );

        // Someone prayed for a request: its prayer count goes up.
        app.MapPut( "/api/PrayerRequests/Prayed/{guid:guid}", ( Guid guid ) =>
        {
            lock ( data )
            {
                var prayerRequest = data.List( "PrayerRequests" ).FirstOrDefault( r => ( Guid? ) r["Guid"] == guid );

                if ( prayerRequest == null )
                {
                    return BlockActions.Error( 404, "The prayer request was not found." );
                }

                prayerRequest["PrayerCount"] = ( ( int? ) prayerRequest["PrayerCount"] ?? 0 ) + 1;

                return Results.Ok();
            }
        } );

        // A signed-in person's set of entities (the body: their guids) that expires after TimeToExpire
        // minutes; answers the set's guid as a JSON string.
        app.MapPost( "/api/EntitySets/CreateFromItems/{entityTypeGuid:guid}", async ( HttpRequest request, Guid entityTypeGuid, int? timeToExpire ) =>
        {
            var items = await JsonNode.ParseAsync( request.Body ) as JsonArray;

            lock ( data )
            {
                if ( data.FindPersonByToken( request.Cookies[".ROCK"] ) == null )
                {
                    return BlockActions.Error( 401, "You must be signed in to create an entity set." );
                }

                if ( items == null || items.Count == 0 )
                {
                    return BlockActions.Error( 400, "The entity set has no items." );
                }

                var guid = Guid.NewGuid().ToString();

                data.Table( "CreatedEntitySets" )[guid] = new JsonObject
                {
                    ["EntityTypeGuid"] = entityTypeGuid.ToString(),
                    ["ExpireDateTime"] = DateTime.Now.AddMinutes( timeToExpire ?? 15 ).ToString( "s" ),
                    ["EntityGuids"] = items.DeepClone()
                };

                return BlockActions.Json( guid );
            }
        } );

        // A token that signs the current person in on the web site (for the rckipid parameter),
        // kept with its expiry, usage limit and page.
        app.MapGet( "/api/People/GetCurrentPersonImpersonationToken", ( HttpRequest request, string expireDateTime, int? usageLimit, int? pageId ) =>
        {
            lock ( data )
            {
                var person = data.FindPersonByToken( request.Cookies[".ROCK"] );

                if ( person == null )
                {
                    return BlockActions.Error( 401, "You must be signed in." );
                }

                var token = data.SignIn( person );
                data.Table( "ImpersonationTokens" )[token] = new JsonObject { ["PersonGuid"] = person["PersonGuid"].DeepClone(), ["ExpireDateTime"] = expireDateTime, ["UsageLimit"] = usageLimit, ["PageId"] = pageId };

                return BlockActions.Json( token );
            }
        } );

        // What a person watched of a media element: kept by interaction guid (a new one the first
        // time), answered with that guid.
        app.MapPost( "/api/MediaElements/WatchInteraction", async ( HttpRequest request ) =>
        {
            if ( await JsonNode.ParseAsync( request.Body ) is not JsonObject watch || ( Guid? ) watch["MediaElementGuid"] == null )
            {
                return BlockActions.Error( 400, "Expected a watch interaction with a media element." );
            }

            lock ( data )
            {
                watch["InteractionGuid"] ??= Guid.NewGuid().ToString();
                data.Table( "WatchInteractions" )[( string ) watch["InteractionGuid"]] = watch.DeepClone();

                return BlockActions.Json( watch );
            }
        } );

        // A person's (or a text's) avatar: their initials on a circle, as SVG.
        app.MapGet( "/GetAvatar.ashx", ( Guid? personGuid, string text, string backgroundColor, string foregroundColor ) =>
        {
            lock ( data )
            {
                var person = personGuid == null ? null : data.FindPerson( "PersonGuid", personGuid.ToString() );
                var initials = person != null ? $"{( ( string ) person["NickName"] ?? ( string ) person["FirstName"] )?.FirstOrDefault()}{( ( string ) person["LastName"] )?.FirstOrDefault()}" : text;

                if ( string.IsNullOrWhiteSpace( initials ) )
                {
                    return Results.NotFound();
                }

                var svg = $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"64\" height=\"64\"><circle cx=\"32\" cy=\"32\" r=\"32\" fill=\"#{backgroundColor ?? "1f4e79"}\"/>"
                    + $"<text x=\"32\" y=\"40\" font-size=\"24\" text-anchor=\"middle\" fill=\"#{foregroundColor ?? "ffffff"}\">{System.Security.SecurityElement.Escape( initials.ToUpperInvariant() )}</text></svg>";

                return Results.Content( svg, "image/svg+xml" );
            }
        } );

        // The administrator's view of what the requests stored: the interaction sessions, a table or a list.
        app.MapGet( "/admin/data/{name}", ( string name ) =>
        {
            lock ( data )
            {
                var list = data.List( name ).ToList();

                return BlockActions.Json( name == "Interactions" ? data.Interactions.DeepClone()
                    : list.Count > 0 ? new JsonArray( list.Select( i => i.DeepClone() ).ToArray() )
                    : data.Table( name ).DeepClone() );
            }
        } );
    }
}
