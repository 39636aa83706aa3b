// Stands in for the server's database: the seed (Data/seed.json) loaded into memory and changed by the requests.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace RockServer;

/// <summary>
/// The server's data: settings, people, the application package, sign-ins, devices and interactions.
/// Callers lock this object while they read or change it.
/// </summary>
public class RockData
{
    /// <summary>
    /// Keys of a seeded person the app reads (a MobilePerson); the others never leave the server.
    /// </summary>
    private static readonly string[] MobilePersonKeys =
    {
        "PersonGuid", "PersonId", "IdKey", "AlternateId", "PersonAliasId", "PersonAliasGuid", "FirstName", "NickName", "LastName", "Gender",
        "Email", "BirthDate", "HomeAddress", "HomePhone", "MobilePhone", "CampusGuid", "PhotoUrl", "SecurityGroupGuids", "PersonalizationSegmentGuids", "AttributeValues"
    };

    private readonly JsonObject _seed;

    /// <summary>
    /// Auth token (the <c>.ROCK</c> cookie) to the guid of the person it signs in.
    /// </summary>
    private readonly Dictionary<string, string> _sessions = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="RockData"/> class from a seed file
    /// and the other JSON files beside it, whose lists (top level and in "Package") are added to the seed's.
    /// </summary>
    /// <param name="path">The path of the seed JSON file.</param>
    public RockData( string path )
    {
        _seed = JsonNode.Parse( File.ReadAllText( path ) ).AsObject();
        foreach ( var file in Directory.GetFiles( Path.GetDirectoryName( path ), "*.json" ).Where( f => f != path ).Order() )
        {
            var part = JsonNode.Parse( File.ReadAllText( file ) ).AsObject();
            Merge( _seed, part );
            Merge( _seed["Package"].AsObject(), part["Package"]?.AsObject() ?? new JsonObject() );
        }
    }

    /// <summary>
    /// Adds the lists of one part of the seed to the seed's lists of the same name.
    /// </summary>
    private static void Merge( JsonObject target, JsonObject part )
    {
        foreach ( var (name, value) in part.ToList() )
        {
            if ( value is JsonArray items )
            {
                var list = ( target[name] ??= new JsonArray() ).AsArray();
                foreach ( var item in items.ToList() )
                {
                    list.Add( item.DeepClone() );
                }
            }
        }
    }

    /// <summary>
    /// Gets the application settings (ApplicationId, ApiKey, RockVersion, VersionId, AdministratorGroupGuid).
    /// </summary>
    public JsonObject Settings => _seed["Settings"].AsObject();

    /// <summary>
    /// Gets the seeded people, with their usernames and passwords.
    /// </summary>
    public JsonArray People => _seed["People"].AsArray();

    /// <summary>
    /// Gets a top-level object of the data (seeded or made by the requests), creating it empty the first time.
    /// </summary>
    /// <param name="name">The name of the object.</param>
    /// <returns>The object.</returns>
    public JsonObject Table( string name )
    {
        return ( _seed[name] ??= new JsonObject() ).AsObject();
    }

    /// <summary>
    /// Gets a list of the seed (e.g. Groups, Items, ContentItems), or an empty list.
    /// </summary>
    /// <param name="name">The name of the list.</param>
    /// <returns>The objects of the list.</returns>
    public IEnumerable<JsonObject> List( string name )
    {
        return ( _seed[name] as JsonArray ?? _seed["Package"][name] as JsonArray ?? new JsonArray() ).Select( i => i.AsObject() );
    }

    /// <summary>
    /// Gets the interaction sessions posted by the app.
    /// </summary>
    public JsonArray Interactions { get; } = new JsonArray();

    /// <summary>
    /// Gets the person signed in by an auth token.
    /// </summary>
    /// <param name="token">The auth token, may be null.</param>
    /// <returns>The person, or null.</returns>
    public JsonObject FindPersonByToken( string token )
    {
        return token != null && _sessions.TryGetValue( token, out var personGuid ) ? FindPerson( "PersonGuid", personGuid ) : null;
    }

    /// <summary>
    /// Gets the person with the given username and password.
    /// </summary>
    /// <param name="username">The username.</param>
    /// <param name="password">The password.</param>
    /// <returns>The person, or null when no person matches.</returns>
    public JsonObject FindPersonByLogin( string username, string password )
    {
        var person = FindPerson( "Username", username );

        return person != null && ( string ) person["Password"] == password && password != null ? person : null;
    }

    /// <summary>
    /// Gets the first person whose string value under a key equals the value, ignoring case.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    /// <returns>The person, or null.</returns>
    public JsonObject FindPerson( string key, string value )
    {
        return People.Select( p => p.AsObject() )
            .FirstOrDefault( p => value != null && string.Equals( p[key]?.GetValue<string>(), value, StringComparison.OrdinalIgnoreCase ) );
    }

    /// <summary>
    /// Adds a new person with new ids and the given values.
    /// </summary>
    /// <param name="values">The values of the person (names, email, ...).</param>
    /// <returns>The new person.</returns>
    public JsonObject CreatePerson( JsonObject values )
    {
        var id = People.Max( p => ( int? ) p["PersonId"] ?? 0 ) + 1;
        var person = new JsonObject
        {
            ["PersonGuid"] = Guid.NewGuid().ToString(),
            ["PersonId"] = id,
            ["PersonAliasId"] = id,
            ["PersonAliasGuid"] = Guid.NewGuid().ToString(),
            ["IdKey"] = $"p{id}",
            ["Gender"] = "Unknown",
            ["AttributeValues"] = new JsonObject()
        };

        foreach ( var pair in values )
        {
            person[pair.Key] = pair.Value?.DeepClone();
        }

        People.Add( person );

        return person;
    }

    /// <summary>
    /// Signs a person in: creates an auth token for them.
    /// </summary>
    /// <param name="person">The person.</param>
    /// <returns>The new auth token.</returns>
    public string SignIn( JsonObject person )
    {
        var token = Convert.ToHexString( RandomNumberGenerator.GetBytes( 32 ) );

        _sessions[token] = ( string ) person["PersonGuid"];

        return token;
    }

    /// <summary>
    /// Builds the person as the app reads it (a MobilePerson) for a signed-in person.
    /// </summary>
    /// <param name="person">The seeded person.</param>
    /// <param name="token">The auth token the person is signed in with, or null.</param>
    /// <returns>The person without its private keys, with its auth token.</returns>
    public JsonObject ToMobilePerson( JsonObject person, string token )
    {
        var mobilePerson = new JsonObject();

        foreach ( var key in MobilePersonKeys.Where( person.ContainsKey ) )
        {
            mobilePerson[key] = person[key]?.DeepClone();
        }

        mobilePerson["SecurityGroupGuids"] ??= new JsonArray();
        mobilePerson["PersonalizationSegmentGuids"] ??= new JsonArray();
        mobilePerson["AttributeValues"] ??= new JsonObject();
        mobilePerson["AuthToken"] = token;

        return mobilePerson;
    }

    /// <summary>
    /// Gets the personal device guid of a device, registering the device the first time
    /// (in the "PersonalDevices" table, by personal device guid).
    /// </summary>
    /// <param name="deviceIdentifier">The device identifier the app sends.</param>
    /// <returns>The personal device guid.</returns>
    public Guid GetPersonalDeviceGuid( string deviceIdentifier )
    {
        deviceIdentifier ??= string.Empty;
        var devices = Table( "PersonalDevices" );
        var device = devices.Select( d => d.Value ).FirstOrDefault( d => ( string ) d["DeviceIdentifier"] == deviceIdentifier );

        if ( device == null )
        {
            var guid = Guid.NewGuid().ToString();
            devices[guid] = device = new JsonObject { ["PersonalDeviceGuid"] = guid, ["DeviceIdentifier"] = deviceIdentifier };
        }

        return Guid.Parse( ( string ) device["PersonalDeviceGuid"] );
    }

    /// <summary>
    /// Builds the update package the app downloads: the seeded package with its version,
    /// every list present, and page and block defaults filled in.
    /// </summary>
    /// <returns>The update package.</returns>
    public JsonObject BuildPackage()
    {
        var package = _seed["Package"].DeepClone().AsObject();

        package["ApplicationVersionId"] = ( int ) Settings["VersionId"];

        foreach ( var list in new[] { "Layouts", "Pages", "Blocks", "AuthenticationRules", "Campuses", "DefinedValues", "PhoneFormats" } )
        {
            package[list] ??= new JsonArray();
        }

        FillDefaults( package["Pages"].AsArray(), _seed["PageDefaults"]?.AsObject() );
        FillDefaults( package["Blocks"].AsArray(), _seed["BlockDefaults"]?.AsObject() );

        return package;
    }

    /// <summary>
    /// Finds a block of the package on a page.
    /// </summary>
    /// <param name="pageGuid">The page guid.</param>
    /// <param name="blockGuid">The block guid.</param>
    /// <returns>The block with its defaults filled in, or null.</returns>
    public JsonObject FindBlock( Guid pageGuid, Guid blockGuid )
    {
        return BuildPackage()["Blocks"].AsArray()
            .Select( b => b.AsObject() )
            .FirstOrDefault( b => ( Guid? ) b["BlockGuid"] == blockGuid && ( Guid? ) b["PageGuid"] == pageGuid );
    }

    /// <summary>
    /// Adds the default values for the keys an item of the list leaves out.
    /// </summary>
    /// <param name="items">The list of items.</param>
    /// <param name="defaults">The default values, may be null.</param>
    private static void FillDefaults( JsonArray items, JsonObject defaults )
    {
        foreach ( var item in items.Select( i => i.AsObject() ) )
        {
            foreach ( var pair in defaults ?? new JsonObject() )
            {
                if ( !item.ContainsKey( pair.Key ) )
                {
                    item[pair.Key] = pair.Value?.DeepClone();
                }
            }
        }
    }
}
