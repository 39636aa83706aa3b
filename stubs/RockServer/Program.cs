// Stands in for the church-management server the app talks to: its mobile REST API, on 127.0.0.1 only.
// The address comes from --urls or ROCKSERVER_URLS (default http://127.0.0.1:5080); the data from Data/seed.json.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using RockServer;

// Hosts the mobile API on the address from urls, ROCKSERVER_URLS or a loopback default, over an
// in-memory RockData loaded from the seed. A middleware answers 401 to any /api request, except
// the package download, whose app id or key header differs from the settings. The sign-in token
// travels in the .ROCK cookie. The handlers written out here lock the shared RockData object
// around their reads and changes. Block actions under both route forms go to
// BlockActions.InvokeAsync, and the other endpoint groups are mapped before the host runs.
var builder = WebApplication.CreateBuilder( args );
builder.Logging.AddFilter( "Microsoft.AspNetCore", LogLevel.Warning );
builder.WebHost.UseUrls( builder.Configuration["urls"] ?? Environment.GetEnvironmentVariable( "ROCKSERVER_URLS" ) ?? "http://127.0.0.1:5080" );

var data = new RockData( Path.Combine( AppContext.BaseDirectory, "Data", "seed.json" ) );
builder.Services.AddSignalR();
var app = builder.Build();
const string PackagePath = "/api/mobile/UpdatePackage";
var appId = data.Settings["ApplicationId"].ToString();
var apiKey = ( string ) data.Settings["ApiKey"];

// Every API request but the package download (fetched with a plain client) carries the app id and API key.
app.Use( async ( http, next ) =>
{
    var request = http.Request;

    if ( request.Path.StartsWithSegments( "/api" ) && !request.Path.StartsWithSegments( PackagePath )
        && ( request.Headers["X-Rock-App-Id"] != appId || request.Headers["X-IxroVo-Api-Key"] != apiKey ) )
    {
        await BlockActions.Error( 401, "The application id or API key is not correct." ).ExecuteAsync( http );
        return;
    }

    await next( http );
} );

app.MapGet( "/api/mobile/GetLaunchPacket", ( HttpRequest request ) =>
{
    lock ( data )
    {
        var token = request.Cookies[".ROCK"];
        var person = data.FindPersonByToken( token );

        return BlockActions.Json( new JsonObject
        {
            ["LatestVersionId"] = data.Settings["VersionId"].DeepClone(),
            ["LatestVersionSettingsUrl"] = $"{request.Scheme}://{request.Host}{PackagePath}",
            ["CurrentPerson"] = person == null ? null : data.ToMobilePerson( person, token ),
            ["PersonalDeviceGuid"] = data.GetPersonalDeviceGuid( request.Query["DeviceIdentifier"] ),
            ["IsSiteAdministrator"] = person?["SecurityGroupGuids"]?.AsArray().Any( g => ( Guid? ) g == ( Guid? ) data.Settings["AdministratorGroupGuid"] ) == true,
            ["RockVersion"] = data.Settings["RockVersion"].DeepClone()
        } );
    }
} );

// The blocks' server-side settings ("Settings": callbacks, page sizes, templates...) stay on the server.
app.MapGet( PackagePath, () =>
{
    lock ( data )
    {
        var package = data.BuildPackage();

        foreach ( var block in package["Blocks"].AsArray() )
        {
            block.AsObject().Remove( "Settings" );
        }

        return BlockActions.Json( package );
    }
} );

app.MapPost( "/api/mobile/Interactions", async ( HttpRequest request ) =>
{
    if ( await JsonNode.ParseAsync( request.Body ) is not JsonArray sessions )
    {
        return BlockActions.Error( 400, "Expected a list of interaction sessions." );
    }

    lock ( data )
    {
        var person = data.FindPersonByToken( request.Cookies[".ROCK"] );

        foreach ( var session in sessions.Select( s => s.AsObject() ).ToList() )
        {
            sessions.Remove( session );
            session["PersonalDeviceGuid"] = request.Query["PersonalDeviceGuid"].ToString();
            session["PersonGuid"] = person?["PersonGuid"]?.DeepClone();
            data.Interactions.Add( session );
        }

        return Results.Ok();
    }
} );

// The app's push registration (its push token) and whether its notifications are on, kept on its personal device.
app.MapPut( "/api/Mobile/UpdateDeviceRegistrationByGuid/{guid:guid}", ( Guid guid, string registration, bool notificationsEnabled ) =>
{
    lock ( data )
    {
        if ( data.Table( "PersonalDevices" )[guid.ToString()] is not JsonObject device )
        {
            return BlockActions.Error( 404, "The personal device was not found." );
        }

        device["DeviceRegistrationId"] = registration;
        device["NotificationsEnabled"] = notificationsEnabled;

        return Results.Ok();
    }
} );

app.MapPost( "/api/Mobile/Login", async ( HttpContext http ) =>
{
    var form = await http.Request.ReadFormAsync();

    lock ( data )
    {
        var person = data.FindPersonByLogin( form["Username"], form["Password"] );

        if ( person == null )
        {
            return BlockActions.Error( 401, "The username or password is not correct." );
        }

        var token = data.SignIn( person );
        http.Response.Cookies.Append( ".ROCK", token );

        return BlockActions.Json( data.ToMobilePerson( person, token ) );
    }
} );

// The profile photo upload: the raw body is the image; answers the new photo URL as a JSON string.
app.MapPost( "/api/People/UpdatePersonProfilePhoto", async ( HttpRequest request, string filename, Guid personGuid ) =>
{
    using var body = new MemoryStream();
    await request.Body.CopyToAsync( body );

    lock ( data )
    {
        var person = data.FindPerson( "PersonGuid", personGuid.ToString() );

        if ( person == null || data.FindPersonByToken( request.Cookies[".ROCK"] ) == null || body.Length == 0 )
        {
            return BlockActions.Error( 400, "The photo could not be saved." );
        }

        var photos = data.Table( "Photos" );
        photos[personGuid.ToString()] = new JsonObject { ["FileName"] = filename, ["Data"] = Convert.ToBase64String( body.ToArray() ) };
        person["PhotoUrl"] = $"{request.Scheme}://{request.Host}/photos/{personGuid}?v={DateTime.UtcNow.Ticks}";

        return BlockActions.Json( person["PhotoUrl"].DeepClone() );
    }
} );

app.MapGet( "/photos/{personGuid:guid}", ( Guid personGuid ) =>
{
    lock ( data )
    {
        var photo = data.Table( "Photos" )[personGuid.ToString()];
        var type = ( ( string ) photo?["FileName"] )?.EndsWith( ".png", StringComparison.OrdinalIgnoreCase ) == true ? "image/png" : "image/jpeg";

        return photo == null ? Results.NotFound() : Results.File( Convert.FromBase64String( ( string ) photo["Data"] ), type );
    }
} );

app.MapPost( "/api/v2/BlockActions/{pageGuid:guid}/{blockGuid:guid}/{action}", ( HttpContext http, Guid pageGuid, Guid blockGuid, string action ) => BlockActions.InvokeAsync( http, data, pageGuid, blockGuid, action ) );
app.MapPost( "/api/blocks/action/{pageGuid:guid}/{blockGuid:guid}/{action}", ( HttpContext http, Guid pageGuid, Guid blockGuid, string action ) => BlockActions.InvokeAsync( http, data, pageGuid, blockGuid, action ) );

// For people: one link per page, each showing the page and the blocks configured on it.
app.MapGet( "/", () =>
{
    var html = new StringBuilder( "<!DOCTYPE html><html><head><title>RockServer</title></head><body><h1>Pages</h1><ul>" );

    lock ( data )
    {
        foreach ( var page in data.BuildPackage()["Pages"].AsArray() )
        {
            html.Append( $"<li><a href=\"/pages/{page["PageGuid"]}\">{WebUtility.HtmlEncode( ( string ) page["Title"] )}</a> {page["PageGuid"]}</li>" );
        }
    }

    return Results.Content( html.Append( "</ul></body></html>" ).ToString(), "text/html" );
} );

app.MapGet( "/pages/{pageGuid:guid}", ( Guid pageGuid ) =>
{
    lock ( data )
    {
        var package = data.BuildPackage();
        var page = package["Pages"].AsArray().FirstOrDefault( p => ( Guid? ) p["PageGuid"] == pageGuid );

        if ( page == null )
        {
            return Results.NotFound();
        }

        var blocks = package["Blocks"].AsArray().Where( b => ( Guid? ) b["PageGuid"] == pageGuid ).Select( b => b.DeepClone() );

        return BlockActions.Json( new JsonObject { ["Page"] = page.DeepClone(), ["Blocks"] = new JsonArray( blocks.ToArray() ) } );
    }
} );

CommunicationEndpoints.Map( app, data );
NotesEndpoints.Map( app, data );
PackageEndpoints.Map( app, data );
CommandEndpoints.Map( app, data );
BibleEndpoints.Map( app, data );

app.Run();
