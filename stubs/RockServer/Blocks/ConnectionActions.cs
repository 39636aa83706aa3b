// Stands in for the server side of the connection blocks: ConnectionTypeList (31E1FCCF-C4B1-4D84-992C-DEACAF3697CF),
// ConnectionOpportunityList (0015A574-C10A-4530-897C-F7B7C3D9393E), ConnectionRequestList (612E9E13-434F-4E47-958D-37E1C3EEF304)
// and AddConnectionRequest (1380115A-B3F0-49BC-A6BC-432A59DC27A2), over the data of Data/connection.json.
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions that list connection types, opportunities and requests, and that add a request.
/// The lists are XAML merged from the block's <c>Settings</c> (<c>HeaderTemplate</c>, <c>ItemTemplate</c>
/// and the page the items link to).
/// </summary>
public static class ConnectionActions
{
    private const string TypeListBlockType = "31E1FCCF-C4B1-4D84-992C-DEACAF3697CF";

    private const string OpportunityListBlockType = "0015A574-C10A-4530-897C-F7B7C3D9393E";

    private const string RequestListBlockType = "612E9E13-434F-4E47-958D-37E1C3EEF304";

    private const string AddRequestBlockType = "1380115A-B3F0-49BC-A6BC-432A59DC27A2";

    private static readonly string[] SortProperties = { "Requestor", "RequestorDesc", "DateAdded", "DateAddedDesc", "LastActivityDate", "LastActivityDateDesc" };

    /// <summary>
    /// Answers the connection types the signed-in person connects for (<c>GetContentViewModel</c>),
    /// each with the number of their active requests.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( TypeListBlockType, "GetContent" )]
    public static IResult GetTypes( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var types = Connections.Types( context.Data )
            .Where( t => Connections.Opportunities( context.Data ).Any( o => Same( o["ConnectionTypeGuid"], t["Guid"] ) && Connections.IsConnector( context, o ) ) )
            .Select( t => Fields( t, "OpportunityListPageGuid", context, Connections.Requests( context.Data ).Count( r => Same( r.Opportunity["ConnectionTypeGuid"], t["Guid"] ) && IsMineActive( context, r.Request ) ) ) );

        return BlockActions.Json( Content( context, BlockHelpers.MergeFields( context ), types ) );
    }

    /// <summary>
    /// Answers the opportunities of <c>connectionTypeGuid</c> (<c>GetContentViewModel</c>); with
    /// <c>filter.OnlyMyConnections</c> only those with a request the signed-in person connects.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( OpportunityListBlockType, "GetContent" )]
    public static IResult GetOpportunities( BlockActionContext context )
    {
        var type = Connections.Type( context.Data, BlockHelpers.Text( context.Body["connectionTypeGuid"] ) );
        var onlyMine = BlockHelpers.Flag( context.Body["filter"]?["OnlyMyConnections"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( type == null )
        {
            return BlockActions.Error( 404, "The connection type was not found." );
        }

        var opportunities = Connections.Opportunities( context.Data )
            .Where( o => Same( o["ConnectionTypeGuid"], type["Guid"] ) && Connections.IsConnector( context, o ) )
            .Where( o => !onlyMine || Connections.Array( o, "Requests" ).Any( r => Connections.IsMine( context, r.AsObject() ) ) )
            .Select( o => Fields( o, "RequestListPageGuid", context, Connections.Array( o, "Requests" ).Count( r => IsMineActive( context, r.AsObject() ) ) ) );

        return BlockActions.Json( Content( context, HeaderFields( context, "ConnectionType", type ), opportunities ) );
    }

    /// <summary>
    /// Answers one page (<c>pageNumber</c> from 0, <c>Settings.PageSize</c> long) of the requests of
    /// <c>connectionOpportunityGuid</c> that pass <c>filter</c> (<c>GetConnectionRequestsFilterViewModel</c>),
    /// in its sort order, as <c>GetRequestsViewModel { HeaderContent, Content, HasMore }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( RequestListBlockType, "GetRequests" )]
    public static IResult GetRequests( BlockActionContext context )
    {
        var opportunity = Connections.Opportunity( context.Data, BlockHelpers.Text( context.Body["connectionOpportunityGuid"] ) );
        var filter = context.Body["filter"] as JsonObject ?? new JsonObject();
        var states = ( filter["ConnectionStates"] as JsonArray )?.Select( s => BlockHelpers.EnumName( s, Connections.States ) ).ToList();
        var campus = BlockHelpers.AsGuid( filter["CampusGuid"] );
        var settings = BlockHelpers.Settings( context );
        var pageSize = Math.Max( BlockHelpers.Number( settings["PageSize"] ), 1 );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( opportunity == null )
        {
            return BlockActions.Error( 404, "The connection opportunity was not found." );
        }

        var requests = Connections.Array( opportunity, "Requests" ).Select( r => r.AsObject() )
            .Where( r => !BlockHelpers.Flag( filter["OnlyMyConnections"] ) || Connections.IsMine( context, r ) )
            .Where( r => campus == null || BlockHelpers.AsGuid( r["CampusGuid"] ) == campus )
            .Where( r => states == null || states.Contains( ( string ) r["State"] ) )
            .Where( r => !BlockHelpers.Flag( filter["OnlyPastDue"] ) || Connections.IsPastDue( r ) );
        var sort = filter["SortProperty"] == null ? "Requestor" : BlockHelpers.EnumName( filter["SortProperty"], SortProperties );
        Func<JsonObject, string> key = sort.StartsWith( "Requestor" )
            ? r => Connections.Person( context.Data, r["PersonGuid"] ) is JsonObject p ? $"{p["LastName"]} {p["NickName"] ?? p["FirstName"]}" : string.Empty
            : sort.StartsWith( "DateAdded" ) ? r => Connections.Date( r["CreatedDateTime"] ).ToString( "o" ) : r => Connections.LastActivity( r ).ToString( "o" );
        var sorted = sort.EndsWith( "Desc" ) ? requests.OrderByDescending( key, StringComparer.OrdinalIgnoreCase ) : requests.OrderBy( key, StringComparer.OrdinalIgnoreCase );
        var items = BlockHelpers.Page( sorted, BlockHelpers.Number( context.Body["pageNumber"] ) * pageSize, pageSize, out var hasMore ).Select( r =>
        {
            var fields = Fields( r.AsObject(), "DetailPageGuid", context, 0 );
            var status = Connections.Status( context.Data, opportunity, r["StatusGuid"] );

            fields["PersonName"] = Connections.FullName( Connections.Person( context.Data, r["PersonGuid"] ) );
            fields["ConnectorName"] = Connections.FullName( Connections.Person( context.Data, r["ConnectorGuid"] ) );
            fields["StatusName"] = status?["Name"]?.DeepClone();
            fields["CampusName"] = Connections.Campus( context.Data, r["CampusGuid"] )?["Name"]?.DeepClone();

            return fields;
        } );
        var result = Content( context, HeaderFields( context, "Opportunity", opportunity ), items );

        result["HasMore"] = hasMore;

        return BlockActions.Json( result );
    }

    /// <summary>
    /// Answers <c>GetOpportunityTemplateResponseBag { Template }</c>: a button per opportunity that
    /// calls <c>ShowFieldsForOpportunity</c> with the opportunity's id.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AddRequestBlockType, "GetOpportunitiesTemplate" )]
    public static IResult GetOpportunitiesTemplate( BlockActionContext context )
    {
        var buttons = Connections.Opportunities( context.Data ).Select( o => BlockHelpers.Merge(
            "<Button Text=\"{{ Name }}\" Command=\"{Binding ShowFieldsForOpportunity}\" CommandParameter=\"{{ Guid }}\" />", o ) );

        return BlockActions.Json( new JsonObject { ["Template"] = $"<StackLayout Spacing=\"8\">{string.Concat( buttons )}</StackLayout>" } );
    }

    /// <summary>
    /// Answers <c>GetConnectionTypesResponseBag { ConnectionTypes, Requester }</c> for <c>RequestBag.RequesterId</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AddRequestBlockType, "GetConnectionTypes" )]
    public static IResult GetConnectionTypes( BlockActionContext context )
    {
        return WithRequester( context, requester => new JsonObject
        {
            ["ConnectionTypes"] = new JsonArray( Connections.Types( context.Data ).Select( TypeItem ).ToArray() ),
            ["Requester"] = Connections.Item( requester["PersonGuid"], Connections.FullName( requester ) )
        } );
    }

    /// <summary>
    /// Answers <c>GetConnectionOpportunitiesResponseBag { ConnectionOpportunities, ConnectionType, Requester }</c>
    /// for <c>RequestBag.ConnectionTypeId</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AddRequestBlockType, "GetConnectionOpportunities" )]
    public static IResult GetConnectionOpportunities( BlockActionContext context )
    {
        var type = Connections.Type( context.Data, BlockHelpers.Text( context.Body["RequestBag"]?["ConnectionTypeId"] ) );

        if ( type == null )
        {
            return BlockActions.Error( 404, "The connection type was not found." );
        }

        return WithRequester( context, requester => new JsonObject
        {
            ["ConnectionOpportunities"] = new JsonArray( Connections.Opportunities( context.Data )
                .Where( o => Same( o["ConnectionTypeGuid"], type["Guid"] ) )
                .Select( o => Connections.Item( o["Guid"], o["Name"] ) ).ToArray() ),
            ["ConnectionType"] = TypeItem( type ),
            ["Requester"] = Connections.Item( requester["PersonGuid"], Connections.FullName( requester ) )
        } );
    }

    /// <summary>
    /// Answers <c>GetConnectionRequestDataResponseBag</c> for <c>RequestBag.ConnectionOpportunityId</c>: its
    /// statuses, connectors (default ones by campus: <c>Value</c> the connector, <c>Category</c> the campus id),
    /// attributes and placement groups.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AddRequestBlockType, "GetConnectionRequestData" )]
    public static IResult GetConnectionRequestData( BlockActionContext context )
    {
        var opportunity = Connections.Opportunity( context.Data, BlockHelpers.Text( context.Body["RequestBag"]?["ConnectionOpportunityId"] ) );

        if ( opportunity == null )
        {
            return BlockActions.Error( 404, "The connection opportunity was not found." );
        }

        var type = Connections.Type( context.Data, BlockHelpers.Text( opportunity["ConnectionTypeGuid"] ) );
        var connectors = Connections.Array( opportunity, "Connectors" ).Select( c => c.AsObject() ).ToList();

        return WithRequester( context, requester => new JsonObject
        {
            ["Statuses"] = new JsonArray( Connections.Array( type, "Statuses" ).Select( s => Connections.Item( s["Guid"], s["Name"] ) ).ToArray() ),
            ["Connectors"] = new JsonArray( connectors.DistinctBy( c => ( string ) c["PersonGuid"] ).Select( c =>
            {
                var person = Connections.Person( context.Data, c["PersonGuid"] );
                var connector = Connections.Item( c["PersonGuid"], Connections.FullName( person ) );

                connector["FirstName"] = person?["NickName"]?.DeepClone() ?? person?["FirstName"]?.DeepClone();
                connector["LastName"] = person?["LastName"]?.DeepClone();
                connector["ConnectorGroupCampusId"] = Connections.Campus( context.Data, c["CampusGuid"] )?["Id"]?.DeepClone();
                connector["CampusGuid"] = c["CampusGuid"]?.DeepClone();

                return connector;
            } ).ToArray() ),
            ["DefaultConnectors"] = new JsonArray( connectors.Where( c => BlockHelpers.Flag( c["IsDefault"] ) && c["CampusGuid"] != null ).Select( c =>
            {
                var connector = Connections.Item( c["PersonGuid"], Connections.FullName( Connections.Person( context.Data, c["PersonGuid"] ) ) );

                connector["Category"] = Connections.Campus( context.Data, c["CampusGuid"] )?["Id"]?.DeepClone();

                return connector;
            } ).ToArray() ),
            ["Attributes"] = Connections.Array( opportunity, "Attributes" ).DeepClone(),
            ["PlacementGroups"] = new JsonArray( Connections.Array( opportunity, "PlacementGroups" ).Select( g =>
            {
                var group = Connections.Item( g["GroupGuid"], Connections.GroupName( context.Data, g ) );
                var campus = Connections.Campus( context.Data, g["CampusGuid"] );

                group["Campus"] = campus == null ? null : Connections.Item( campus["Id"], campus["Name"] );
                group["GroupTypeId"] = Connections.Group( context.Data, g )?["GroupTypeName"]?.DeepClone();
                group["Roles"] = new JsonArray( Connections.Array( g.AsObject(), "Roles" ).Select( r =>
                {
                    var role = Connections.Item( r["Guid"], r["Name"] );

                    role["GroupTypeId"] = r["GroupTypeName"]?.DeepClone() ?? group["GroupTypeId"]?.DeepClone();
                    role["Statuses"] = new JsonArray( Connections.Array( r.AsObject(), "Statuses" )
                        .Select( s => Connections.Item( Array.IndexOf( Connections.MemberStatuses, ( string ) s ).ToString(), s ) ).ToArray() );

                    return role;
                } ).ToArray() );

                return group;
            } ).ToArray() ),
            ["ConnectionType"] = TypeItem( type ),
            ["ConnectionOpportunity"] = Connections.Item( opportunity["Guid"], opportunity["Name"] ),
            ["Requester"] = Connections.Item( requester["PersonGuid"], Connections.FullName( requester ) )
        } );
    }

    /// <summary>
    /// Creates the request of <c>requestBag</c> (<c>SaveConnectionRequestRequestBag</c>) when the requester,
    /// opportunity and every given choice are valid and the required attributes are filled in; answers
    /// <c>SaveConnectionRequestResponseBag { Id }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AddRequestBlockType, "SaveConnectionRequest" )]
    public static IResult SaveConnectionRequest( BlockActionContext context )
    {
        var bag = context.Body["requestBag"] as JsonObject ?? new JsonObject();
        var requester = Connections.Requester( context.Data, BlockHelpers.Text( bag["RequesterId"] ) );
        var opportunity = Connections.Opportunity( context.Data, BlockHelpers.Text( bag["ConnectionOpportunityId"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( requester == null || opportunity == null )
        {
            return BlockActions.Error( 400, requester == null ? "The requester was not found." : "A connection opportunity is required." );
        }

        var type = Connections.Type( context.Data, BlockHelpers.Text( opportunity["ConnectionTypeGuid"] ) );
        var statusId = BlockHelpers.Text( bag["StatusId"] );
        var status = string.IsNullOrEmpty( statusId )
            ? Connections.Array( type, "Statuses" ).FirstOrDefault( s => BlockHelpers.Flag( s["IsDefault"] ) )
            : Connections.Status( context.Data, opportunity, statusId );
        var connectorId = BlockHelpers.Text( bag["ConnectorId"] );
        var campusId = BlockHelpers.Text( bag["CampusId"] );
        var campus = context.Data.List( "Campuses" ).FirstOrDefault( c => ( string ) c["Id"] == campusId || Same( c["Guid"], campusId ) );
        var groupId = BlockHelpers.Text( bag["PlacementGroupId"] );
        var group = Connections.PlacementGroup( opportunity, groupId );
        var roleId = BlockHelpers.Text( bag["PlacementGroupMemberRoleId"] );
        var role = Connections.Array( group, "Roles" ).FirstOrDefault( r => Same( r["Guid"], roleId ) );
        var state = BlockHelpers.EnumName( bag["State"], Connections.States );
        var values = bag["AttributeValues"] as JsonObject ?? new JsonObject();
        var error = status == null ? "The status is not valid."
            : !string.IsNullOrEmpty( connectorId ) && Connections.Connector( opportunity, connectorId ) == null ? "The connector is not a connector of this opportunity."
            : !string.IsNullOrEmpty( campusId ) && campus == null ? "The campus was not found."
            : !string.IsNullOrEmpty( groupId ) && group == null ? "The placement group is not valid."
            : !string.IsNullOrEmpty( roleId ) && role == null ? "The group role is not valid."
            : state == "FutureFollowUp" && ( !BlockHelpers.Flag( type["EnableFutureFollowup"] ) || bag["FutureFollowupDate"] == null ) ? "A future follow-up needs a follow-up date and a connection type that allows it."
            : Connections.MissingAttribute( opportunity, values );

        if ( error != null )
        {
            return BlockActions.Error( 400, error );
        }

        var request = new JsonObject
        {
            ["Guid"] = Guid.NewGuid().ToString(),
            ["Id"] = Connections.Requests( context.Data ).Select( r => BlockHelpers.Number( r.Request["Id"] ) ).DefaultIfEmpty().Max() + 1,
            ["PersonGuid"] = requester["PersonGuid"]?.DeepClone(),
            ["ConnectorGuid"] = string.IsNullOrEmpty( connectorId ) ? null : Connections.Connector( opportunity, connectorId )["PersonGuid"]?.DeepClone(),
            ["CampusGuid"] = campus?["Guid"]?.DeepClone(),
            ["StatusGuid"] = status["Guid"]?.DeepClone(),
            ["State"] = state,
            ["Comments"] = bag["Comments"]?.DeepClone(),
            ["CreatedDateTime"] = DateTimeOffset.UtcNow.ToString( "o" ),
            ["FollowupDate"] = state == "FutureFollowUp" ? bag["FutureFollowupDate"]?.DeepClone() : null,
            ["PlacementGroupGuid"] = group?["GroupGuid"]?.DeepClone(),
            ["PlacementGroupMemberRoleGuid"] = role?["Guid"]?.DeepClone(),
            ["PlacementGroupMemberStatus"] = bag["PlacementGroupMemberStatusValue"] == null ? null : BlockHelpers.EnumName( bag["PlacementGroupMemberStatusValue"], Connections.MemberStatuses ),
            ["AttributeValues"] = values.DeepClone(),
            ["Activities"] = new JsonArray()
        };

        Connections.Array( opportunity, "Requests" ).Add( request );

        return BlockActions.Json( new JsonObject { ["Id"] = request["Guid"]?.DeepClone() } );
    }

    /// <summary>
    /// Runs an action of AddConnectionRequest for the signed-in person and the requester <c>RequestBag.RequesterId</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="answer">Builds the answer for the requester.</param>
    /// <returns>The result.</returns>
    private static IResult WithRequester( BlockActionContext context, Func<JsonObject, JsonObject> answer )
    {
        var requester = Connections.Requester( context.Data, BlockHelpers.Text( context.Body["RequestBag"]?["RequesterId"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        return requester == null ? BlockActions.Error( 404, "The requester was not found." ) : BlockActions.Json( answer( requester ) );
    }

    /// <summary>
    /// Builds a <c>ConnectionTypeListItemBag</c>.
    /// </summary>
    /// <param name="type">The connection type.</param>
    /// <returns>The bag.</returns>
    private static JsonNode TypeItem( JsonObject type )
    {
        var item = Connections.Item( type["Guid"], type["Name"] );

        item["EnableFutureFollowup"] = BlockHelpers.Flag( type["EnableFutureFollowup"] );

        return item;
    }

    /// <summary>
    /// Builds the merge fields of one item of a list: its values, the page it links to and a request count.
    /// </summary>
    private static JsonObject Fields( JsonObject item, string pageSetting, BlockActionContext context, int requestCount )
    {
        var fields = item.DeepClone().AsObject();

        fields["PageGuid"] = BlockHelpers.Settings( context )[pageSetting]?.DeepClone();
        fields["RequestCount"] = requestCount;

        return fields;
    }

    /// <summary>
    /// Merges the block's <c>HeaderTemplate</c> with the fields and one <c>ItemTemplate</c> per item into <c>{ HeaderContent, Content }</c>.
    /// </summary>
    private static JsonObject Content( BlockActionContext context, JsonObject fields, IEnumerable<JsonObject> items )
    {
        var settings = BlockHelpers.Settings( context );
        var content = items.Select( i => BlockHelpers.Merge( BlockHelpers.Text( settings["ItemTemplate"] ), i ) ).ToList();

        return new JsonObject
        {
            ["HeaderContent"] = BlockHelpers.Merge( BlockHelpers.Text( settings["HeaderTemplate"] ), fields ),
            ["Content"] = $"<StackLayout Spacing=\"8\">{( content.Count == 0 ? "<Label Text=\"Nothing to show.\" />" : string.Concat( content ) )}</StackLayout>"
        };
    }

    /// <summary>
    /// Gets the merge fields of a list's header: the person, the page parameters and one more value.
    /// </summary>
    private static JsonObject HeaderFields( BlockActionContext context, string key, JsonObject value )
    {
        var fields = BlockHelpers.MergeFields( context );

        fields[key] = value?.DeepClone();

        return fields;
    }

    /// <summary>
    /// Tells whether a request is active and connected by the signed-in person.
    /// </summary>
    private static bool IsMineActive( BlockActionContext context, JsonObject request ) => Connections.IsMine( context, request ) && ( string ) request["State"] == "Active";

    /// <summary>
    /// Tells whether two JSON values are the same guid.
    /// </summary>
    private static bool Same( JsonNode a, JsonNode b ) => BlockHelpers.AsGuid( a ) is Guid guid && guid == BlockHelpers.AsGuid( b );

    /// <summary>
    /// Tells whether a JSON value is the guid of a text.
    /// </summary>
    private static bool Same( JsonNode a, string b ) => BlockHelpers.AsGuid( a ) is Guid guid && Guid.TryParse( b, out var other ) && guid == other;
}

/// <summary>
/// The connection data shared by the connection blocks' actions: types (with statuses, activity types and
/// workflow types), opportunities (with connectors, attributes, placement groups and requests) and requests
/// (with their activities).
/// </summary>
internal static class Connections
{
    /// <summary>
    /// The names of ConnectionState, in the order of their numbers.
    /// </summary>
    public static readonly string[] States = { "Active", "Inactive", "FutureFollowUp", "Connected" };

    /// <summary>
    /// The names of GroupMemberStatus, in the order of their numbers.
    /// </summary>
    public static readonly string[] MemberStatuses = { "Inactive", "Active", "Pending" };

    /// <summary>
    /// Gets the connection types.
    /// </summary>
    public static IEnumerable<JsonObject> Types( RockData data ) => data.List( "ConnectionTypes" );

    /// <summary>
    /// Gets the connection opportunities.
    /// </summary>
    public static IEnumerable<JsonObject> Opportunities( RockData data ) => data.List( "ConnectionOpportunities" );

    /// <summary>
    /// Gets every request with its opportunity.
    /// </summary>
    public static IEnumerable<(JsonObject Opportunity, JsonObject Request)> Requests( RockData data )
    {
        return Opportunities( data ).SelectMany( o => Array( o, "Requests" ).Select( r => (o, r.AsObject()) ) );
    }

    /// <summary>
    /// Gets a connection type by its guid.
    /// </summary>
    public static JsonObject Type( RockData data, string guid ) => Types( data ).FirstOrDefault( t => Is( t["Guid"], guid ) );

    /// <summary>
    /// Gets a connection opportunity by its guid.
    /// </summary>
    public static JsonObject Opportunity( RockData data, string guid ) => Opportunities( data ).FirstOrDefault( o => Is( o["Guid"], guid ) );

    /// <summary>
    /// Gets a request and its opportunity by the request's guid or id.
    /// </summary>
    public static (JsonObject Opportunity, JsonObject Request) Request( RockData data, string key )
    {
        return Requests( data ).FirstOrDefault( r => Is( r.Request["Guid"], key ) || BlockHelpers.Text( r.Request["Id"] ) == key );
    }

    /// <summary>
    /// Gets a list of an object, adding it empty when missing.
    /// </summary>
    public static JsonArray Array( JsonObject item, string name ) => item == null ? new JsonArray() : ( item[name] ??= new JsonArray() ).AsArray();

    /// <summary>
    /// Gets a person by their guid.
    /// </summary>
    public static JsonObject Person( RockData data, JsonNode guid ) => data.FindPerson( "PersonGuid", BlockHelpers.Text( guid ) );

    /// <summary>
    /// Gets a person by their guid, id key, id or alias guid.
    /// </summary>
    public static JsonObject Requester( RockData data, string id )
    {
        return data.FindPerson( "PersonGuid", id ) ?? data.FindPerson( "IdKey", id ) ?? data.FindPerson( "PersonAliasGuid", id )
            ?? data.People.Select( p => p.AsObject() ).FirstOrDefault( p => id != null && BlockHelpers.Text( p["PersonId"] ) == id );
    }

    /// <summary>
    /// Gets the full name of a person (nick name and last name), or null.
    /// </summary>
    public static string FullName( JsonObject person ) => person == null ? null : $"{person["NickName"] ?? person["FirstName"]} {person["LastName"]}";

    /// <summary>
    /// Builds a <c>ListItemViewModel { Value, Text }</c>.
    /// </summary>
    public static JsonObject Item( JsonNode value, JsonNode text ) => new JsonObject { ["Value"] = BlockHelpers.Text( value ), ["Text"] = text?.DeepClone() };

    /// <summary>
    /// Builds a <c>ListItemViewModel { Value, Text }</c>.
    /// </summary>
    public static JsonObject Item( JsonNode value, string text ) => Item( value, ( JsonNode ) text );

    /// <summary>
    /// Gets a campus of the package by its guid.
    /// </summary>
    public static JsonObject Campus( RockData data, JsonNode guid ) => data.List( "Campuses" ).FirstOrDefault( c => Is( c["Guid"], BlockHelpers.Text( guid ) ) );

    /// <summary>
    /// Gets a status of the opportunity's connection type by its guid.
    /// </summary>
    public static JsonNode Status( RockData data, JsonObject opportunity, JsonNode guid )
    {
        return Array( Type( data, BlockHelpers.Text( opportunity["ConnectionTypeGuid"] ) ), "Statuses" ).FirstOrDefault( s => Is( s["Guid"], BlockHelpers.Text( guid ) ) );
    }

    /// <summary>
    /// Gets a connector entry of an opportunity by the connector's person guid.
    /// </summary>
    public static JsonNode Connector( JsonObject opportunity, string personGuid ) => Array( opportunity, "Connectors" ).FirstOrDefault( c => Is( c["PersonGuid"], personGuid ) );

    /// <summary>
    /// Gets a placement group entry of an opportunity by the group's guid.
    /// </summary>
    public static JsonObject PlacementGroup( JsonObject opportunity, string groupGuid )
    {
        return Array( opportunity, "PlacementGroups" ).FirstOrDefault( g => Is( g["GroupGuid"], groupGuid ) ) as JsonObject;
    }

    /// <summary>
    /// Gets the seeded group of a placement group entry.
    /// </summary>
    public static JsonObject Group( RockData data, JsonNode placementGroup ) => data.List( "Groups" ).FirstOrDefault( g => Is( g["Guid"], BlockHelpers.Text( placementGroup["GroupGuid"] ) ) );

    /// <summary>
    /// Gets the name of the group of a placement group entry.
    /// </summary>
    public static string GroupName( RockData data, JsonNode placementGroup ) => BlockHelpers.Text( Group( data, placementGroup )?["Name"] );

    /// <summary>
    /// Tells whether the signed-in person connects for an opportunity (or is an administrator).
    /// </summary>
    public static bool IsConnector( BlockActionContext context, JsonObject opportunity )
    {
        var administrators = BlockHelpers.AsGuid( context.Data.Settings["AdministratorGroupGuid"] );

        return context.Person != null && ( Connector( opportunity, ( string ) context.Person["PersonGuid"] ) != null
            || context.Person["SecurityGroupGuids"] is JsonArray groups && groups.Any( g => BlockHelpers.AsGuid( g ) == administrators ) );
    }

    /// <summary>
    /// Tells whether the signed-in person is the connector of a request.
    /// </summary>
    public static bool IsMine( BlockActionContext context, JsonObject request ) => context.Person != null && Is( request["ConnectorGuid"], ( string ) context.Person["PersonGuid"] );

    /// <summary>
    /// Tells whether a request waits for a follow-up date that has passed.
    /// </summary>
    public static bool IsPastDue( JsonObject request ) => ( string ) request["State"] == "FutureFollowUp" && Date( request["FollowupDate"] ) < DateTimeOffset.Now;

    /// <summary>
    /// Gets the date of the last activity of a request, or its creation date.
    /// </summary>
    public static DateTimeOffset LastActivity( JsonObject request )
    {
        return Array( request, "Activities" ).Select( a => Date( a["CreatedDateTime"] ) ).Append( Date( request["CreatedDateTime"] ) ).Max();
    }

    /// <summary>
    /// Gets a JSON date, or the smallest date.
    /// </summary>
    public static DateTimeOffset Date( JsonNode node ) => DateTimeOffset.TryParse( BlockHelpers.Text( node ), out var date ) ? date : DateTimeOffset.MinValue;

    /// <summary>
    /// Gets the error for the first required attribute of an opportunity left empty, or null.
    /// </summary>
    public static string MissingAttribute( JsonObject opportunity, JsonObject values )
    {
        var missing = Array( opportunity, "Attributes" ).FirstOrDefault( a => BlockHelpers.Flag( a["IsRequired"] )
            && string.IsNullOrWhiteSpace( BlockHelpers.Text( values[( string ) a["Key"]] ) ) );

        return missing == null ? null : $"{missing["Name"]} is required.";
    }

    /// <summary>
    /// Tells whether a JSON value is the guid of a text.
    /// </summary>
    private static bool Is( JsonNode node, string text ) => BlockHelpers.AsGuid( node ) is Guid guid && Guid.TryParse( text, out var other ) && guid == other;
}
