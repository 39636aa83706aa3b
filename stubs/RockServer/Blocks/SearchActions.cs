// Stands in for the server side of the search blocks: Search (41174BEA-6567-430C-AAD4-A89A5CF70FB0)
// and SmartSearch (9AA64485-9641-4A06-9450-B5244BC1464A).
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace RockServer.Blocks;

/// <summary>
/// The search actions over the server's people, the seed's <c>Groups</c> and <c>ContentItems</c>.
/// </summary>
public static class SearchActions
{
    private const string SearchBlockType = "41174BEA-6567-430C-AAD4-A89A5CF70FB0";

    private const string SmartSearchBlockType = "9AA64485-9641-4A06-9450-B5244BC1464A";

    /// <summary>
    /// Answers one page (from <c>offset</c>) of the people, groups and content items whose name
    /// holds <c>searchTerm</c>, each shown by <c>Settings.ResultTemplate</c> (<c>SearchResultViewModel { Results, HasMore }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SearchBlockType, "Search" )]
    public static IResult Search( BlockActionContext context )
    {
        var settings = BlockHelpers.Settings( context );
        var term = BlockHelpers.Text( context.Body["searchTerm"] )?.Trim() ?? string.Empty;
        var people = People( context, term ).Select( p => ( Guid: p["PersonGuid"], Name: $"{p["NickName"]} {p["LastName"]}", Kind: "Person", DetailKey: "PersonGuid" ) );
        var groups = context.Data.List( "Groups" ).Where( g => Matches( g["Name"], term ) ).Select( g => ( Guid: g["Guid"], Name: ( string ) g["Name"], Kind: "Group", DetailKey: ( string ) null ) );
        var items = context.Data.List( "ContentItems" ).Where( i => Matches( i["Title"], term ) ).Select( i => ( Guid: i["Guid"], Name: ( string ) i["Title"], Kind: "Content", DetailKey: ( string ) null ) );
        var results = people.Concat( groups ).Concat( items ).Select( r =>
        {
            var fields = BlockHelpers.MergeFields( context );
            fields["Result"] = new JsonObject { ["Guid"] = r.Guid?.DeepClone(), ["Name"] = r.Name, ["Kind"] = r.Kind, ["DetailKey"] = r.DetailKey };

            return ( JsonNode ) new JsonObject
            {
                ["Guid"] = r.Guid?.DeepClone(),
                ["DetailKey"] = r.DetailKey,
                ["Content"] = BlockHelpers.Merge( BlockHelpers.Text( settings["ResultTemplate"] ), fields )
            };
        } );
        var page = BlockHelpers.Page( term.Length == 0 ? Enumerable.Empty<JsonNode>() : results, BlockHelpers.Number( context.Body["offset"] ), PageSize( settings ), out var hasMore );

        return BlockActions.Json( new JsonObject { ["Results"] = page, ["HasMore"] = hasMore } );
    }

    /// <summary>
    /// Answers one page of people or groups (as <c>Settings.Components</c> says of the search
    /// component) matching <c>requestBag { SearchComponentGuid, SearchTerm, Offset }</c> (<c>SearchResponseBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( SmartSearchBlockType, "Search" )]
    public static IResult SmartSearch( BlockActionContext context )
    {
        var settings = BlockHelpers.Settings( context );
        var request = context.Body["requestBag"] as JsonObject ?? new JsonObject();
        var term = BlockHelpers.Text( request["SearchTerm"] )?.Trim() ?? string.Empty;
        var component = BlockHelpers.AsGuid( request["SearchComponentGuid"] );
        var kind = ( settings["Components"] as JsonObject )?.FirstOrDefault( c => BlockHelpers.AsGuid( c.Key ) == component ).Value;
        var offset = BlockHelpers.Number( request["Offset"] );
        var hasMore = false;
        JsonArray personResults = null, groupResults = null;

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( term.Length > 0 && BlockHelpers.Text( kind ) == "Person" )
        {
            personResults = BlockHelpers.Page( People( context, term ).Select( p => ( JsonNode ) PersonResult( context, p ) ), offset, PageSize( settings ), out hasMore );
        }
        else if ( term.Length > 0 && BlockHelpers.Text( kind ) == "Group" )
        {
            var groups = context.Data.List( "Groups" ).Where( g => Matches( g["Name"], term ) ).OrderBy( g => ( string ) g["Name"] ).Select( g => ( JsonNode ) new JsonObject
            {
                ["Guid"] = g["Guid"]?.DeepClone(),
                ["DetailKey"] = "GroupGuid",
                ["Name"] = g["Name"]?.DeepClone(),
                ["GroupTypeName"] = g["GroupTypeName"]?.DeepClone(),
                ["GroupTypeColor"] = g["GroupTypeColor"]?.DeepClone(),
                ["ParentGroupStructure"] = g["ParentGroupStructure"]?.DeepClone(),
                ["MatchingDataViews"] = new JsonArray()
            } );

            groupResults = BlockHelpers.Page( groups, offset, PageSize( settings ), out hasMore );
        }

        return BlockActions.Json( new JsonObject
        {
            ["Result"] = new JsonObject { ["PersonResults"] = personResults, ["GroupResults"] = groupResults, ["DataViewIcons"] = new JsonArray() },
            ["HasMore"] = hasMore
        } );
    }

    /// <summary>
    /// Builds a <c>PersonSearchItemResultBag</c>: name, photo, email, address, mobile phone (formatted
    /// by the package's phone formats), age and spouse.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>The result bag.</returns>
    private static JsonObject PersonResult( BlockActionContext context, JsonObject person )
    {
        var phone = BlockHelpers.Text( person["MobilePhone"] ) ?? string.Empty;
        var format = context.Data.List( "PhoneFormats" ).FirstOrDefault( f => Regex.IsMatch( phone, ( string ) f["MatchExpression"] ) );
        var address = person["HomeAddress"];
        var spouse = context.Data.FindPerson( "PersonGuid", BlockHelpers.Text( person["SpouseGuid"] ) );

        return new JsonObject
        {
            ["Guid"] = person["PersonGuid"]?.DeepClone(),
            ["DetailKey"] = "PersonGuid",
            ["NickName"] = person["NickName"]?.DeepClone(),
            ["LastName"] = person["LastName"]?.DeepClone(),
            ["PhotoUrl"] = person["PhotoUrl"]?.DeepClone(),
            ["Email"] = person["Email"]?.DeepClone(),
            ["Address"] = address == null ? null : $"{address["Street1"]}, {address["City"]}, {address["State"]} {address["PostalCode"]}",
            ["PhoneNumberFormatted"] = format == null ? phone : Regex.Replace( phone, ( string ) format["MatchExpression"], ( string ) format["FormatExpression"] ),
            ["Age"] = BlockHelpers.Age( person["BirthDate"] ),
            ["SpouseName"] = spouse?["NickName"]?.DeepClone(),
            ["MatchingDataViews"] = new JsonArray()
        };
    }

    /// <summary>
    /// Gets the people whose first, nick or last name, or full name, holds the term, by last then nick name.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="term">The search term.</param>
    /// <returns>The people.</returns>
    private static IEnumerable<JsonObject> People( BlockActionContext context, string term )
    {
        return context.Data.People.Select( p => p.AsObject() )
            .Where( p => Matches( p["FirstName"], term ) || Matches( $"{p["NickName"]} {p["LastName"]}", term ) || Matches( $"{p["FirstName"]} {p["LastName"]}", term ) )
            .OrderBy( p => ( string ) p["LastName"] ).ThenBy( p => ( string ) p["NickName"] );
    }

    /// <summary>
    /// Tells whether a name holds the search term, ignoring case.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="term">The term.</param>
    /// <returns>True when it does.</returns>
    private static bool Matches( JsonNode name, string term ) => BlockHelpers.Text( name )?.Contains( term, StringComparison.OrdinalIgnoreCase ) == true;

    /// <summary>
    /// Gets the page size of the block (<c>Settings.PageSize</c>, default 10).
    /// </summary>
    /// <param name="settings">The block's settings.</param>
    /// <returns>The page size.</returns>
    private static int PageSize( JsonObject settings ) => BlockHelpers.Number( settings["PageSize"] ) is int size && size > 0 ? size : 10;
}
