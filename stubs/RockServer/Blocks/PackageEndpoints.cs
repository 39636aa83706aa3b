// Stands in for the server's application editor: an administrator changes the package's settings
// (shell type, appearance...) and publishes a new version, which the app loads when it next checks.
using System.Text.Json.Nodes;

namespace RockServer;

/// <summary>
/// The endpoint that publishes a changed package.
/// </summary>
public static class PackageEndpoints
{
    /// <summary>
    /// Maps <c>POST /admin/package</c>: its JSON object's values replace the package's settings of the
    /// same name (an object's values one level down), and the version id goes up by one.
    /// Answers the new version id.
    /// </summary>
    /// <param name="app">The web application.</param>
    /// <param name="data">The server's data.</param>
    public static void Map( WebApplication app, RockData data )
    {
        app.MapPost( "/admin/package", async ( HttpRequest request ) =>
        {
            if ( await JsonNode.ParseAsync( request.Body ) is not JsonObject changes )
            {
                return BlockActions.Error( 400, "Expected an object of package settings." );
            }

            lock ( data )
            {
                var package = data.Table( "Package" );

                foreach ( var (name, value) in changes.ToList() )
                {
                    if ( value is JsonObject values && package[name] is JsonObject current )
                    {
                        foreach ( var (key, item) in values.ToList() )
                        {
                            current[key] = item?.DeepClone();
                        }
                    }
                    else
                    {
                        package[name] = value?.DeepClone();
                    }
                }

                data.Settings["VersionId"] = ( int ) data.Settings["VersionId"] + 1;

                return BlockActions.Json( data.Settings["VersionId"].DeepClone() );
            }
        } );
    }
}
