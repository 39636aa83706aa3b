// Stands in for the server side of the blocks that show the server's items: CollectionViewList
// (32f1da96-82a9-441f-80bb-a82218ddec8d), StructuredContentView (A8BBE3F8-F3CC-4C0A-AB2F-5085F5BF59E7)
// and ContentCollectionView (CC387575-3530-4CD6-97E0-1F449DCA1869).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions over the seed's <c>Items</c> (a plain list) and <c>ContentItems</c> (items with a
/// <c>SourceGuid</c>, <c>Title</c>, <c>Summary</c>, <c>Date</c>, <c>Views</c>, <c>Attributes</c> and a structured <c>Document</c>).
/// </summary>
public static class ContentItemActions
{
    private const string CollectionViewListBlockType = "32f1da96-82a9-441f-80bb-a82218ddec8d";

    private const string StructuredContentViewBlockType = "A8BBE3F8-F3CC-4C0A-AB2F-5085F5BF59E7";

    private const string ContentCollectionViewBlockType = "CC387575-3530-4CD6-97E0-1F449DCA1869";

    /// <summary>
    /// Answers page <c>PageNumber</c> (from 0) of the list <c>Settings.List</c> (default <c>Items</c>),
    /// <c>Settings.PageSize</c> items a page.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result: the items of the page.</returns>
    [BlockAction( CollectionViewListBlockType, "GetItems" )]
    public static IResult GetItems( BlockActionContext context )
    {
        var settings = BlockHelpers.Settings( context );
        var pageSize = Math.Max( BlockHelpers.Number( settings["PageSize"] ), 1 );
        var items = context.Data.List( BlockHelpers.Text( settings["List"] ) ?? "Items" );

        return BlockActions.Json( BlockHelpers.Page( items, BlockHelpers.Number( context.Body["PageNumber"] ) * pageSize, pageSize, out _ ) );
    }

    /// <summary>
    /// Answers the document of item <c>ItemGuid</c> with the values the signed-in person typed into it
    /// (<c>DocumentInformation { DocumentJson, UserValues }</c>), and counts the view.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( StructuredContentViewBlockType, "GetStructuredContent" )]
    public static IResult GetStructuredContent( BlockActionContext context )
    {
        var item = FindItem( context, context.Body["ItemGuid"] );

        if ( item != null )
        {
            item["Views"] = BlockHelpers.Number( item["Views"] ) + 1;
        }

        return BlockActions.Json( new JsonObject
        {
            ["DocumentJson"] = item?["Document"]?.ToJsonString(),
            ["UserValues"] = UserValues( context )[( string ) item?["Guid"] ?? string.Empty]?.DeepClone() ?? new JsonObject()
        } );
    }

    /// <summary>
    /// Stores the values (<c>UserValues</c>) the signed-in person typed into the document of item <c>ItemGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( StructuredContentViewBlockType, "SaveUserValues" )]
    public static IResult SaveUserValues( BlockActionContext context )
    {
        var item = FindItem( context, context.Body["ItemGuid"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( item == null || context.Body["UserValues"] is not JsonObject values )
        {
            return BlockActions.Error( 400, "The document or its values were not found." );
        }

        UserValues( context )[( string ) item["Guid"]] = values.DeepClone();

        return Results.Ok();
    }

    /// <summary>
    /// Answers the first page of each source of the collection (<c>SearchResponseBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ContentCollectionViewBlockType, "PerformInitialSearch" )]
    public static IResult PerformInitialSearch( BlockActionContext context )
    {
        return Search( context, new JsonObject { ["Order"] = "Alphabetical" } );
    }

    /// <summary>
    /// Answers the items of the collection matching <c>query { Text, Order, Filters, Offset, SourceGuid }</c>:
    /// the text in the title or summary, each filter (by its label) on the item's attribute of that name,
    /// in the order asked, one page from the offset (<c>SearchResponseBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ContentCollectionViewBlockType, "Search" )]
    public static IResult Search( BlockActionContext context )
    {
        return Search( context, context.Body["query"] as JsonObject ?? new JsonObject() );
    }

    /// <summary>
    /// Searches the collection: one result source per source (the asked one only when it names one),
    /// or one source for all items together when the block does not group by source.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="query">The query.</param>
    /// <returns>The result.</returns>
    private static IResult Search( BlockActionContext context, JsonObject query )
    {
        var settings = BlockHelpers.Settings( context );
        var configuration = context.Block["ConfigurationValues"];
        var sources = ( configuration["CollectionSources"] as JsonArray ?? new JsonArray() ).Select( s => s.AsObject() ).ToList();
        var sourceGuid = BlockHelpers.AsGuid( query["SourceGuid"] );
        var text = BlockHelpers.Text( query["Text"] )?.Trim() ?? string.Empty;
        var order = BlockHelpers.EnumName( query["Order"], "Relevance", "Newest", "Alphabetical", "Trending" );
        var filters = ( query["Filters"] as JsonObject ?? new JsonObject() )
            .Select( f => ( f.Key, Values: ( BlockHelpers.Text( f.Value ) ?? string.Empty ).Split( ',', StringSplitOptions.RemoveEmptyEntries ) ) )
            .Where( f => f.Values.Length > 0 )
            .ToList();
        var items = context.Data.List( "ContentItems" )
            .Where( i => text.Length == 0 || Contains( i["Title"], text ) || Contains( i["Summary"], text ) )
            .Where( i => filters.All( f => f.Values.Contains( BlockHelpers.Text( i["Attributes"]?[f.Key] ) ) ) );

        items = order switch
        {
            "Newest" => items.OrderByDescending( i => BlockHelpers.Text( i["Date"] ) ),
            "Trending" => items.OrderByDescending( i => BlockHelpers.Number( i["Views"] ) ),
            "Relevance" => items.OrderByDescending( i => Contains( i["Title"], text ) ).ThenByDescending( i => BlockHelpers.Text( i["Date"] ) ),
            _ => items.OrderBy( i => BlockHelpers.Text( i["Title"] ), StringComparer.OrdinalIgnoreCase )
        };

        var groups = sourceGuid != null || BlockHelpers.Flag( configuration["GroupResultsBySource"] )
            ? sources.Where( s => sourceGuid == null || BlockHelpers.AsGuid( s["Guid"] ) == sourceGuid )
                .Select( s => ( Source: s, Items: items.Where( i => BlockHelpers.AsGuid( i["SourceGuid"] ) == BlockHelpers.AsGuid( s["Guid"] ) ) ) )
            : new[] { ( Source: new JsonObject(), Items: items ) };
        var pageSize = Math.Max( BlockHelpers.Number( settings["PageSize"] ), 1 );
        var resultSources = groups.Select( g =>
        {
            var page = BlockHelpers.Page( g.Items, BlockHelpers.Number( query["Offset"] ), pageSize, out var hasMore );
            var fields = BlockHelpers.MergeFields( context );
            fields["Source"] = g.Source.DeepClone();

            return new JsonObject
            {
                ["SourceGuid"] = g.Source["Guid"]?.DeepClone() ?? Guid.Empty.ToString(),
                ["Template"] = BlockHelpers.Merge( BlockHelpers.Text( settings["GroupTemplate"] ), fields ),
                ["HasMore"] = hasMore,
                ["Results"] = new JsonArray( page.Select( item =>
                {
                    fields["Item"] = item.DeepClone();

                    return ( JsonNode ) BlockHelpers.Merge( BlockHelpers.Text( settings["ItemTemplate"] ), fields );
                } ).ToArray() )
            };
        } );

        return BlockActions.Json( new JsonObject { ["ResultSources"] = new JsonArray( resultSources.ToArray() ) } );
    }

    /// <summary>
    /// Tells whether a value holds a text, ignoring case.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <param name="text">The text.</param>
    /// <returns>True when it does.</returns>
    private static bool Contains( JsonNode value, string text ) => BlockHelpers.Text( value )?.Contains( text, StringComparison.OrdinalIgnoreCase ) == true;

    /// <summary>
    /// Finds a content item by its guid.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="guid">The guid.</param>
    /// <returns>The item, or null.</returns>
    private static JsonObject FindItem( BlockActionContext context, JsonNode guid )
    {
        return context.Data.List( "ContentItems" ).FirstOrDefault( i => BlockHelpers.AsGuid( i["Guid"] ) is Guid g && g == BlockHelpers.AsGuid( guid ) );
    }

    /// <summary>
    /// Gets the values the signed-in person typed into documents, by item guid (empty for anonymous visitors).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The values.</returns>
    private static JsonObject UserValues( BlockActionContext context )
    {
        return context.Person == null ? new JsonObject() : ( context.Data.Table( "StructuredContentUserValues" )[BlockHelpers.PersonKey( context )] ??= new JsonObject() ).AsObject();
    }
}
