// Stands in for the server's shared block code: Lava-like merging of XAML templates, reading request values and paging.
using System.Security;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace RockServer.Blocks;

/// <summary>
/// Helpers shared by the block-action handlers.
/// </summary>
public static class BlockHelpers
{
    private static readonly Regex MergeField = new( @"\{\{\s*([\w.]+)\s*(?:\|\s*default:\s*'([^']*)'\s*)?\}\}" );

    /// <summary>
    /// Replaces each <c>{{ Path.To.Value }}</c> (or <c>{{ Path | default:'text' }}</c>) of a XAML
    /// template with the value at that path of the fields (names matched without regard to case), XML-escaped.
    /// </summary>
    /// <param name="template">The template, may be null.</param>
    /// <param name="fields">The merge fields.</param>
    /// <returns>The merged text.</returns>
    public static string Merge( string template, JsonObject fields )
    {
        return template == null ? null : MergeField.Replace( template, match =>
        {
            JsonNode node = fields;

            foreach ( var name in match.Groups[1].Value.Split( '.' ) )
            {
                node = node is JsonObject obj ? obj.FirstOrDefault( p => string.Equals( p.Key, name, StringComparison.OrdinalIgnoreCase ) ).Value : null;
            }

            var text = Text( node );

            return SecurityElement.Escape( string.IsNullOrEmpty( text ) ? match.Groups[2].Value : text );
        } );
    }

    /// <summary>
    /// Gets the text of a JSON value (a string, number or boolean), or null.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The text.</returns>
    public static string Text( JsonNode node ) => node is JsonValue ? node.ToString() : null;

    /// <summary>
    /// Gets a JSON value (a number or a string) as an integer.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The integer, or 0.</returns>
    public static int Number( JsonNode node ) => int.TryParse( Text( node ), out var number ) ? number : 0;

    /// <summary>
    /// Gets a JSON value (true/false or "True"/"False") as a boolean.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The boolean, false when missing.</returns>
    public static bool Flag( JsonNode node ) => bool.TryParse( Text( node ), out var flag ) && flag;

    /// <summary>
    /// Gets a JSON value as a guid.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The guid, or null.</returns>
    public static Guid? AsGuid( JsonNode node ) => Guid.TryParse( Text( node ), out var guid ) ? guid : null;

    /// <summary>
    /// Gets a date the app sent (a DateTime or DateTimeOffset) as the date alone, as the data keeps birth dates.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <returns>The date as "yyyy-MM-ddT00:00:00", or null.</returns>
    public static JsonNode Date( JsonNode node )
    {
        return DateTimeOffset.TryParse( Text( node ), out var date ) ? date.DateTime.ToString( "yyyy-MM-dd'T'00:00:00" ) : null;
    }

    /// <summary>
    /// Gets the name of an enum value the app sent as its number (Newtonsoft's default) or its name.
    /// </summary>
    /// <param name="node">The value.</param>
    /// <param name="names">The names of the enum, in the order of their numbers from 0.</param>
    /// <returns>The name, or the first name when the value is missing or unknown.</returns>
    public static string EnumName( JsonNode node, params string[] names )
    {
        var text = Text( node );

        if ( int.TryParse( text, out var number ) )
        {
            return number >= 0 && number < names.Length ? names[number] : names[0];
        }

        return names.FirstOrDefault( n => string.Equals( n, text, StringComparison.OrdinalIgnoreCase ) ) ?? names[0];
    }

    /// <summary>
    /// Gets the server-side settings of the block (its <c>Settings</c> in the seed, never sent to the app).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The settings, empty when the block has none.</returns>
    public static JsonObject Settings( BlockActionContext context ) => context.Block["Settings"] as JsonObject ?? new JsonObject();

    /// <summary>
    /// Answers the error for an action that needs a signed-in person.
    /// </summary>
    /// <returns>The result.</returns>
    public static IResult SignInRequired() => BlockActions.Error( 401, "You must be signed in to do this." );

    /// <summary>
    /// Takes one page of items (deep copies) and tells whether more follow.
    /// </summary>
    /// <param name="items">The items.</param>
    /// <param name="offset">The number of items to skip.</param>
    /// <param name="count">The page size.</param>
    /// <param name="hasMore">Set to true when items follow the page.</param>
    /// <returns>The page.</returns>
    public static JsonArray Page( IEnumerable<JsonNode> items, int offset, int count, out bool hasMore )
    {
        var list = items.ToList();

        hasMore = offset + count < list.Count;

        return new JsonArray( list.Skip( Math.Max( offset, 0 ) ).Take( count ).Select( i => i?.DeepClone() ).ToArray() );
    }

    /// <summary>
    /// Gets the age in whole years of someone born on a date.
    /// </summary>
    /// <param name="birthDate">The birth date, may be null.</param>
    /// <returns>The age, or null.</returns>
    public static int? Age( JsonNode birthDate )
    {
        if ( !DateTime.TryParse( Text( birthDate ), out var born ) )
        {
            return null;
        }

        var today = DateTime.Today;
        var age = today.Year - born.Year;

        return born.Date > today.AddYears( -age ) ? age - 1 : age;
    }

    /// <summary>
    /// Gets the key under which the data of the signed-in person (or of anonymous visitors) is kept.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The person guid, or "anonymous".</returns>
    public static string PersonKey( BlockActionContext context ) => ( string ) context.Person?["PersonGuid"] ?? "anonymous";

    /// <summary>
    /// Gets the merge fields every template gets: <c>CurrentPerson</c> and <c>PageParameter</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The merge fields.</returns>
    public static JsonObject MergeFields( BlockActionContext context )
    {
        return new JsonObject
        {
            ["CurrentPerson"] = context.Person == null ? null : context.Data.ToMobilePerson( context.Person, null ),
            ["PageParameter"] = new JsonObject( context.PageParameters.Select( p => KeyValuePair.Create( p.Key, ( JsonNode ) p.Value ) ) )
        };
    }
}
