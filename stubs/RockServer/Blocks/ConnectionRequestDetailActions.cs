// Stands in for the server side of the ConnectionRequestDetail block (block type EF537CC9-5E53-4832-A473-0D5EA439C296),
// over the requests of Data/connection.json.
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions that show and work one connection request (<c>connectionRequestGuid</c>: its guid or id):
/// edit, activities, workflows, placement, mark connected and transfer. The connectors of the request's
/// opportunity and administrators may change it; they and the requester may see it.
/// </summary>
public static class ConnectionRequestDetailActions
{
    private const string DetailBlockType = "EF537CC9-5E53-4832-A473-0D5EA439C296";

    /// <summary>
    /// Answers the request as a <c>RequestViewModel</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetRequestDetails" )]
    public static IResult GetRequestDetails( BlockActionContext context )
    {
        return WithRequest( context, false, ( opportunity, request ) => null );
    }

    /// <summary>
    /// Answers the request's values and choices as a <c>RequestEditViewModel</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetRequestEditDetails" )]
    public static IResult GetRequestEditDetails( BlockActionContext context )
    {
        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var type = TypeOf( context, opportunity );
            var edit = Base( request );

            edit["Connectors"] = Connectors( context, opportunity );
            edit["Campuses"] = new JsonArray( context.Data.List( "Campuses" ).Select( c => Connections.Item( c["Guid"], c["Name"] ) ).ToArray() );
            edit["PlacementGroups"] = new JsonArray( Connections.Array( opportunity, "PlacementGroups" ).Select( g => new JsonObject
            {
                ["Guid"] = g["GroupGuid"]?.DeepClone(),
                ["Name"] = Connections.GroupName( context.Data, g ),
                ["CampusGuid"] = g["CampusGuid"]?.DeepClone(),
                ["Roles"] = new JsonArray( Connections.Array( g.AsObject(), "Roles" ).Select( r => new JsonObject
                {
                    ["Guid"] = r["Guid"]?.DeepClone(),
                    ["Name"] = r["Name"]?.DeepClone(),
                    ["Statuses"] = r["Statuses"]?.DeepClone() ?? new JsonArray()
                } ).ToArray() )
            } ).ToArray() );
            edit["Statuses"] = new JsonArray( Connections.Array( type, "Statuses" ).Select( s => Connections.Item( s["Guid"], s["Name"] ) ).ToArray() );
            edit["FutureFollowUpDate"] = request["FollowupDate"]?.DeepClone();
            edit["Attributes"] = Connections.Array( opportunity, "Attributes" ).DeepClone();
            edit["AttributeValues"] = request["AttributeValues"]?.DeepClone() ?? new JsonObject();

            return Json( edit );
        } );
    }

    /// <summary>
    /// Changes the request from <c>requestDetails</c> (<c>RequestSaveViewModel</c>) when every choice is one
    /// the request offers, the follow-up date is given for a future follow-up and the required attributes are filled in.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "UpdateRequest" )]
    public static IResult UpdateRequest( BlockActionContext context )
    {
        var details = context.Body["requestDetails"] as JsonObject ?? new JsonObject();

        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var type = TypeOf( context, opportunity );
            var connector = BlockHelpers.Text( details["ConnectorGuid"] );
            var campus = details["CampusGuid"];
            var group = Connections.PlacementGroup( opportunity, BlockHelpers.Text( details["PlacementGroupGuid"] ) );
            var role = Connections.Array( group, "Roles" ).FirstOrDefault( r => BlockHelpers.AsGuid( r["Guid"] ) == BlockHelpers.AsGuid( details["PlacementGroupMemberRoleGuid"] ) );
            var memberStatus = details["PlacementGroupMemberStatus"] == null ? null : BlockHelpers.EnumName( details["PlacementGroupMemberStatus"], Connections.MemberStatuses );
            var state = BlockHelpers.EnumName( details["State"], Connections.States );
            var values = details["AttributeValues"] as JsonObject ?? new JsonObject();
            var error = Connections.Status( context.Data, opportunity, details["StatusGuid"] ) == null ? "The status is not valid."
                : connector != null && Connections.Connector( opportunity, connector ) == null ? "The connector is not a connector of this opportunity."
                : campus != null && Connections.Campus( context.Data, campus ) == null ? "The campus was not found."
                : details["PlacementGroupGuid"] != null && group == null ? "The placement group is not valid."
                : details["PlacementGroupMemberRoleGuid"] != null && role == null ? "The group role is not valid."
                : memberStatus != null && !( role?["Statuses"] as JsonArray ?? new JsonArray() ).Any( s => ( string ) s == memberStatus ) ? "The group member status is not valid for the role."
                : state == "FutureFollowUp" && ( !BlockHelpers.Flag( type["EnableFutureFollowup"] ) || details["FutureFollowUpDate"] == null ) ? "A future follow-up needs a follow-up date and a connection type that allows it."
                : Connections.MissingAttribute( opportunity, values );

            if ( error != null )
            {
                return BlockActions.Error( 400, error );
            }

            request["ConnectorGuid"] = connector == null ? null : Connections.Connector( opportunity, connector )["PersonGuid"]?.DeepClone();
            request["Comments"] = details["Comments"]?.DeepClone();
            request["CampusGuid"] = campus?.DeepClone();
            request["StatusGuid"] = details["StatusGuid"]?.DeepClone();
            request["State"] = state;
            request["FollowupDate"] = state == "FutureFollowUp" ? details["FutureFollowUpDate"]?.DeepClone() : null;
            request["AttributeValues"] = values.DeepClone();
            request["PlacementGroupGuid"] = group?["GroupGuid"]?.DeepClone();
            request["PlacementGroupMemberRoleGuid"] = role?["Guid"]?.DeepClone();
            request["PlacementGroupMemberStatus"] = group == null ? null : memberStatus;
            request["PlacementGroupMemberAttributeValues"] = group == null ? null : details["PlacementGroupMemberAttributeValues"]?.DeepClone();

            return null;
        } );
    }

    /// <summary>
    /// Answers the member attributes of a placement group (<c>groupGuid</c>) as
    /// <c>AttributesAndValuesViewModel { Attributes (by key), Values (by key) }</c>, the values the request keeps.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetPlacementGroupMemberAttributesAndValues" )]
    public static IResult GetPlacementGroupMemberAttributesAndValues( BlockActionContext context )
    {
        return WithMemberAttributes( context, ( attributes, values ) => new JsonObject
        {
            ["Attributes"] = new JsonObject( attributes.Select( a => KeyValuePair.Create( ( string ) a["Key"], a.DeepClone() ) ) ),
            ["Values"] = new JsonObject( attributes.Select( a => KeyValuePair.Create( ( string ) a["Key"], values[( string ) a["Key"]]?.DeepClone() ?? string.Empty ) ) )
        } );
    }

    /// <summary>
    /// Answers the member attributes of a placement group (<c>groupGuid</c>) with their values
    /// (<c>List&lt;ClientEditableAttributeValueViewModel&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetPlacementGroupMemberAttributes" )]
    public static IResult GetPlacementGroupMemberAttributes( BlockActionContext context )
    {
        return WithMemberAttributes( context, ( attributes, values ) => new JsonArray( attributes.Select( a =>
        {
            var attribute = a.DeepClone().AsObject();

            attribute["Value"] = values[( string ) a["Key"]]?.DeepClone();

            return attribute;
        } ).ToArray() ) );
    }

    /// <summary>
    /// Answers the activity types and connectors a new activity may have (<c>ActivityOptionsViewModel</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetActivityOptions" )]
    public static IResult GetActivityOptions( BlockActionContext context )
    {
        return WithRequest( context, false, ( opportunity, request ) => Json( ActivityOptions( context, opportunity ) ) );
    }

    /// <summary>
    /// Answers the activity <c>activityGuid</c> with the options (<c>ConnectionRequestActivityDetailBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetExistingActivityOptions" )]
    public static IResult GetExistingActivityOptions( BlockActionContext context )
    {
        return WithActivity( context, false, ( opportunity, request, activity ) => Json( new JsonObject
        {
            ["ActivityOptions"] = ActivityOptions( context, opportunity ),
            ["Note"] = activity["Note"]?.DeepClone(),
            ["ActivityCurrentConnectorGuid"] = activity["ConnectorGuid"]?.DeepClone(),
            ["ActivityTypeGuid"] = activity["ActivityTypeGuid"]?.DeepClone(),
            ["ActivityType"] = ActivityType( context, opportunity, activity["ActivityTypeGuid"] )?["Name"]?.DeepClone()
        } ) );
    }

    /// <summary>
    /// Adds the activity <c>activity</c> (<c>ActivityViewModel</c>: type, connector, note) to the request.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "AddActivity" )]
    public static IResult AddActivity( BlockActionContext context )
    {
        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var activity = new JsonObject { ["Guid"] = Guid.NewGuid().ToString(), ["CreatedDateTime"] = DateTimeOffset.UtcNow.ToString( "o" ), ["CreatedByPersonGuid"] = context.Person["PersonGuid"]?.DeepClone() };
            var error = SetActivity( context, opportunity, activity );

            if ( error == null )
            {
                Connections.Array( request, "Activities" ).Add( activity );
            }

            return error;
        } );
    }

    /// <summary>
    /// Changes the activity <c>activityGuid</c> from <c>activity</c> when the signed-in person may change it.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "UpdateActivity" )]
    public static IResult UpdateActivity( BlockActionContext context )
    {
        return WithActivity( context, true, ( opportunity, request, activity ) => SetActivity( context, opportunity, activity ) );
    }

    /// <summary>
    /// Removes the activity <c>activityGuid</c> when the signed-in person may change it.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "DeleteActivity" )]
    public static IResult DeleteActivity( BlockActionContext context )
    {
        return WithActivity( context, true, ( opportunity, request, activity ) =>
        {
            Connections.Array( request, "Activities" ).Remove( activity );

            return null;
        } );
    }

    /// <summary>
    /// Starts the connection workflow <c>connectionWorkflowGuid</c> for the request; answers
    /// <c>ConnectionWorkflowLaunchedViewModel</c> (an active entry form when the workflow type has forms).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "LaunchWorkflow" )]
    public static IResult LaunchWorkflow( BlockActionContext context )
    {
        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var connectionWorkflow = Connections.Array( TypeOf( context, opportunity ), "WorkflowTypes" )
                .FirstOrDefault( w => BlockHelpers.AsGuid( w["Guid"] ) == BlockHelpers.AsGuid( context.Body["connectionWorkflowGuid"] ) );
            var workflowType = context.Data.List( "WorkflowTypes" ).FirstOrDefault( t => BlockHelpers.AsGuid( t["Guid"] ) == BlockHelpers.AsGuid( connectionWorkflow?["WorkflowTypeGuid"] ) );

            if ( workflowType == null )
            {
                return BlockActions.Error( 404, "The workflow was not found." );
            }

            var workflowGuid = Guid.NewGuid().ToString();
            var hasForm = Connections.Array( workflowType, "Forms" ).Count > 0;

            context.Data.Table( "Workflows" )[workflowGuid] = new JsonObject
            {
                ["WorkflowTypeGuid"] = workflowType["Guid"]?.DeepClone(),
                ["PersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["Form"] = 0,
                ["Status"] = hasForm ? "Active" : "Completed",
                ["Values"] = new JsonObject(),
                ["ConnectionRequestGuid"] = request["Guid"]?.DeepClone()
            };
            Connections.Array( request, "Workflows" ).Add( workflowGuid );

            return Json( new JsonObject
            {
                ["WorkflowTypeGuid"] = workflowType["Guid"]?.DeepClone(),
                ["WorkflowGuid"] = workflowGuid,
                ["HasActiveEntryForm"] = hasForm,
                ["Message"] = $"The {workflowType["Name"]} workflow has been started.",
                ["Errors"] = new JsonArray()
            } );
        } );
    }

    /// <summary>
    /// Marks the request connected when its placement group's requirements are met (the manual ones as
    /// checked in <c>manualRequirements</c>) and the group is not full; adds a Connected activity and the
    /// person to the group's <c>Members</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "MarkRequestConnected" )]
    public static IResult MarkRequestConnected( BlockActionContext context )
    {
        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var manual = Connections.Array( request, "ManualRequirements" );

            foreach ( var pair in context.Body["manualRequirements"] as JsonObject ?? new JsonObject() )
            {
                manual.Remove( manual.FirstOrDefault( g => BlockHelpers.AsGuid( g ) == BlockHelpers.AsGuid( pair.Key ) ) );

                if ( BlockHelpers.Flag( pair.Value ) )
                {
                    manual.Add( pair.Key );
                }
            }

            if ( ( string ) request["State"] == "Connected" || !CanConnect( context, opportunity, request ) )
            {
                return BlockActions.Error( 400, "This request cannot be connected: it is connected already or its placement group's requirements are not met." );
            }

            var group = Connections.Group( context.Data, Connections.PlacementGroup( opportunity, BlockHelpers.Text( request["PlacementGroupGuid"] ) ) ?? new JsonObject() );
            var members = group == null ? null : Connections.Array( group, "Members" );
            var isMember = members?.Any( m => ( string ) m["PersonGuid"] == ( string ) request["PersonGuid"] ) != false;

            if ( !isMember && group["GroupCapacity"] != null && members.Count( m => BlockHelpers.EnumName( m["GroupMemberStatus"], Connections.MemberStatuses ) == "Active" ) >= BlockHelpers.Number( group["GroupCapacity"] ) )
            {
                return BlockActions.Error( 400, $"{group["Name"]} is full." );
            }

            if ( !isMember )
            {
                var placement = Connections.PlacementGroup( opportunity, BlockHelpers.Text( request["PlacementGroupGuid"] ) );

                members.Add( new JsonObject
                {
                    ["Guid"] = Guid.NewGuid().ToString(),
                    ["PersonGuid"] = request["PersonGuid"]?.DeepClone(),
                    ["GroupRoleGuid"] = request["PlacementGroupMemberRoleGuid"]?.DeepClone() ?? Connections.Array( placement, "Roles" ).FirstOrDefault()?["Guid"]?.DeepClone(),
                    ["GroupMemberStatus"] = request["PlacementGroupMemberStatus"]?.DeepClone() ?? "Active",
                    ["AttributeValues"] = request["PlacementGroupMemberAttributeValues"]?.DeepClone() ?? new JsonObject()
                } );
            }

            request["State"] = "Connected";
            AddSystemActivity( context, opportunity, request, "Connected", null );

            return null;
        } );
    }

    /// <summary>
    /// Answers what the request may be transferred to (<c>ConnectionRequestTransferBag</c>): the other
    /// opportunities of its connection type and the type's statuses.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetRequestTransferDetails" )]
    public static IResult GetRequestTransferDetails( BlockActionContext context )
    {
        return WithRequest( context, true, ( opportunity, request ) => Json( new JsonObject
        {
            ["Requester"] = Connections.Item( request["PersonGuid"], Connections.FullName( Connections.Person( context.Data, request["PersonGuid"] ) ) ),
            ["AvailableOpportunities"] = new JsonArray( Connections.Opportunities( context.Data )
                .Where( o => o != opportunity && BlockHelpers.AsGuid( o["ConnectionTypeGuid"] ) == BlockHelpers.AsGuid( opportunity["ConnectionTypeGuid"] ) )
                .Select( o => new JsonObject
                {
                    ["ShowStatusOnTransfer"] = BlockHelpers.Flag( o["ShowStatusOnTransfer"] ),
                    ["ShowCampusOnTransfer"] = BlockHelpers.Flag( o["ShowCampusOnTransfer"] ),
                    ["OpportunityName"] = o["Name"]?.DeepClone(),
                    ["OpportunityGuid"] = o["Guid"]?.DeepClone()
                } ).ToArray() ),
            ["AvailableStatuses"] = new JsonArray( Connections.Array( TypeOf( context, opportunity ), "Statuses" ).Select( s => Connections.Item( s["Guid"], s["Name"] ) ).ToArray() ),
            ["CurrentConnectorFullName"] = Connections.FullName( Connections.Person( context.Data, request["ConnectorGuid"] ) )
        } ), "connectionRequestKey" );
    }

    /// <summary>
    /// Answers the connectors of <c>opportunityGuid</c> for <c>campusGuid</c> (all campuses when null) as
    /// <c>List&lt;ListItemViewModel&gt;</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "GetConnectorsForTransferOption" )]
    public static IResult GetConnectorsForTransferOption( BlockActionContext context )
    {
        var opportunity = Connections.Opportunity( context.Data, BlockHelpers.Text( context.Body["opportunityGuid"] ) );
        var campus = BlockHelpers.AsGuid( context.Body["campusGuid"] );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( opportunity == null )
        {
            return BlockActions.Error( 404, "The connection opportunity was not found." );
        }

        var connectors = Connections.Array( opportunity, "Connectors" )
            .Where( c => campus == null || c["CampusGuid"] == null || BlockHelpers.AsGuid( c["CampusGuid"] ) == campus )
            .DistinctBy( c => ( string ) c["PersonGuid"] )
            .Select( c => Connections.Item( c["PersonGuid"], Connections.FullName( Connections.Person( context.Data, c["PersonGuid"] ) ) ) );

        return Json( new JsonArray( connectors.ToArray() ) );
    }

    /// <summary>
    /// Moves the request to <c>options.OpportunityGuid</c> (<c>ConnectionRequestTransferOptions</c>) of the same
    /// connection type, with the status, campus and connector the options choose; adds a Transferred activity.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DetailBlockType, "TransferRequest" )]
    public static IResult TransferRequest( BlockActionContext context )
    {
        var options = context.Body["options"] as JsonObject ?? new JsonObject();

        return WithRequest( context, true, ( opportunity, request ) =>
        {
            var target = Connections.Opportunity( context.Data, BlockHelpers.Text( options["OpportunityGuid"] ) );
            var campus = BlockHelpers.Flag( target?["ShowCampusOnTransfer"] ) && options["CampusGuid"] != null ? options["CampusGuid"] : request["CampusGuid"];
            var status = BlockHelpers.Flag( target?["ShowStatusOnTransfer"] ) && options["StatusGuid"] != null
                ? Connections.Status( context.Data, opportunity, options["StatusGuid"] )
                : Connections.Array( TypeOf( context, opportunity ), "Statuses" ).FirstOrDefault( s => BlockHelpers.Flag( s["IsDefault"] ) );
            var connector = BlockHelpers.Flag( options["UseNoConnector"] ) ? null
                : BlockHelpers.Flag( options["UseDefaultConnector"] ) ? Connections.Array( target, "Connectors" ).FirstOrDefault( c => BlockHelpers.Flag( c["IsDefault"] )
                    && ( c["CampusGuid"] == null || BlockHelpers.AsGuid( c["CampusGuid"] ) == BlockHelpers.AsGuid( campus ) ) )?["PersonGuid"]
                : options["ConnectorGuid"] ?? request["ConnectorGuid"];

            if ( target == null || target == opportunity || BlockHelpers.AsGuid( target["ConnectionTypeGuid"] ) != BlockHelpers.AsGuid( opportunity["ConnectionTypeGuid"] ) )
            {
                return BlockActions.Error( 400, "The request can only be transferred to another opportunity of its connection type." );
            }

            if ( status == null || campus != null && Connections.Campus( context.Data, campus ) == null
                || options["ConnectorGuid"] != null && Connections.Connector( target, BlockHelpers.Text( options["ConnectorGuid"] ) ) == null )
            {
                return BlockActions.Error( 400, "The status, campus or connector is not valid for the new opportunity." );
            }

            Connections.Array( opportunity, "Requests" ).Remove( request );
            Connections.Array( target, "Requests" ).Add( request );
            request["CampusGuid"] = campus?.DeepClone();
            request["StatusGuid"] = status["Guid"]?.DeepClone();
            request["ConnectorGuid"] = connector?.DeepClone();
            request["PlacementGroupGuid"] = null;
            AddSystemActivity( context, target, request, "Transferred", $"Transferred from {opportunity["Name"]} to {target["Name"]}. {options["Note"]}".Trim() );

            return Results.Ok();
        }, "connectionRequestKey" );
    }

    /// <summary>
    /// Runs an action on the request of the body (signed-in person required; <paramref name="edit"/>: may
    /// they change it); the action answers an error, an answer, or null for the request's <c>RequestViewModel</c>.
    /// </summary>
    private static IResult WithRequest( BlockActionContext context, bool edit, Func<JsonObject, JsonObject, IResult> action, string key = "connectionRequestGuid" )
    {
        var (opportunity, request) = Connections.Request( context.Data, BlockHelpers.Text( context.Body[key] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( request == null )
        {
            return BlockActions.Error( 404, "The connection request was not found." );
        }

        if ( !Connections.IsConnector( context, opportunity ) && ( edit || ( string ) request["PersonGuid"] != ( string ) context.Person["PersonGuid"] ) )
        {
            return BlockActions.Error( 401, $"You are not authorized to {( edit ? "edit" : "view" )} this connection request." );
        }

        var result = action( opportunity, request );

        (opportunity, request) = Connections.Request( context.Data, ( string ) request["Guid"] );

        return result ?? Json( Detail( context, opportunity, request ) );
    }

    /// <summary>
    /// Runs an action on the activity <c>activityGuid</c> of the request (<paramref name="edit"/>: the
    /// signed-in person must be able to change the activity).
    /// </summary>
    private static IResult WithActivity( BlockActionContext context, bool edit, Func<JsonObject, JsonObject, JsonObject, IResult> action )
    {
        return WithRequest( context, edit, ( opportunity, request ) =>
        {
            var activity = Connections.Array( request, "Activities" ).FirstOrDefault( a => BlockHelpers.AsGuid( a["Guid"] ) == BlockHelpers.AsGuid( context.Body["activityGuid"] ) ) as JsonObject;

            if ( activity == null )
            {
                return BlockActions.Error( 404, "The activity was not found." );
            }

            return edit && !IsModifiable( context, opportunity, activity ) ? BlockActions.Error( 401, "You may not change this activity." ) : action( opportunity, request, activity );
        } );
    }

    /// <summary>
    /// Runs an action on the member attributes of the placement group <c>groupGuid</c> and the values the request keeps for them.
    /// </summary>
    private static IResult WithMemberAttributes( BlockActionContext context, Func<List<JsonObject>, JsonObject, JsonNode> answer )
    {
        return WithRequest( context, false, ( opportunity, request ) =>
        {
            var group = Connections.PlacementGroup( opportunity, BlockHelpers.Text( context.Body["groupGuid"] ) );
            var values = BlockHelpers.AsGuid( request["PlacementGroupGuid"] ) == BlockHelpers.AsGuid( group?["GroupGuid"] ) ? request["PlacementGroupMemberAttributeValues"] as JsonObject : null;

            return group == null
                ? BlockActions.Error( 404, "The placement group was not found." )
                : Json( answer( Connections.Array( group, "MemberAttributes" ).Select( a => a.AsObject() ).ToList(), values ?? new JsonObject() ) );
        } );
    }

    /// <summary>
    /// Builds the request's <c>RequestViewModel</c>.
    /// </summary>
    private static JsonObject Detail( BlockActionContext context, JsonObject opportunity, JsonObject request )
    {
        var person = Connections.Person( context.Data, request["PersonGuid"] );
        var type = TypeOf( context, opportunity );
        var status = Connections.Status( context.Data, opportunity, request["StatusGuid"] );
        var editable = Connections.IsConnector( context, opportunity );
        var detail = Base( request );
        var values = request["AttributeValues"] as JsonObject ?? new JsonObject();

        detail["Id"] = request["Id"]?.DeepClone();
        detail["ConnectionRequestGuid"] = request["Guid"]?.DeepClone();
        detail["PersonGuid"] = request["PersonGuid"]?.DeepClone();
        detail["PersonFullName"] = Connections.FullName( person );
        detail["PersonEmail"] = person?["Email"]?.DeepClone();
        detail["PersonMobileNumber"] = person?["MobilePhone"]?.DeepClone();
        detail["PersonProfilePhotoUrl"] = person?["PhotoUrl"]?.DeepClone();
        detail["PersonConnectionStatusName"] = person?["ConnectionStatusName"]?.DeepClone();
        detail["OpportunityName"] = opportunity["Name"]?.DeepClone();
        detail["CampusName"] = Connections.Campus( context.Data, request["CampusGuid"] )?["Name"]?.DeepClone();
        detail["StatusName"] = status?["Name"]?.DeepClone();
        detail["RequestDate"] = request["CreatedDateTime"]?.DeepClone();
        detail["ConnectorFullName"] = Connections.FullName( Connections.Person( context.Data, request["ConnectorGuid"] ) );
        detail["PlacementGroupName"] = Connections.GroupName( context.Data, Connections.PlacementGroup( opportunity, BlockHelpers.Text( request["PlacementGroupGuid"] ) ) ?? new JsonObject() );
        detail["IsCritical"] = BlockHelpers.Flag( status?["IsCritical"] );
        detail["IsIdle"] = ( string ) request["State"] == "Active" && Connections.LastActivity( request ) < DateTimeOffset.Now.AddDays( -BlockHelpers.Number( type["DaysUntilRequestIdle"] ) );
        detail["IsEditable"] = editable;
        detail["CanConnect"] = editable && ( string ) request["State"] != "Connected" && CanConnect( context, opportunity, request, true );
        detail["ShowConnectButton"] = editable && ( string ) request["State"] != "Connected";
        detail["Attributes"] = new JsonArray( Connections.Array( opportunity, "Attributes" ).Select( a =>
        {
            var attribute = a.DeepClone().AsObject();

            attribute["Value"] = values[( string ) a["Key"]]?.DeepClone();
            attribute["TextValue"] = BlockHelpers.AsGuid( a["FieldTypeGuid"] ) != Guid.Parse( "1EDAFDED-DFE6-4334-B019-6EECBA89E05A" ) ? attribute["Value"]?.DeepClone()
                : bool.TryParse( BlockHelpers.Text( attribute["Value"] ), out var flag ) ? ( flag ? "Yes" : "No" ) : null;

            return attribute;
        } ).ToArray() );
        detail["Activities"] = new JsonArray( Connections.Array( request, "Activities" ).Select( a => a.AsObject() )
            .OrderByDescending( a => Connections.Date( a["CreatedDateTime"] ) )
            .Select( a => new JsonObject
            {
                ["ActivityTypeGuid"] = a["ActivityTypeGuid"]?.DeepClone(),
                ["Note"] = a["Note"]?.DeepClone(),
                ["ActivityType"] = ActivityType( context, opportunity, a["ActivityTypeGuid"] )?["Name"]?.DeepClone(),
                ["ConnectorGuid"] = a["ConnectorGuid"]?.DeepClone(),
                ["Guid"] = a["Guid"]?.DeepClone(),
                ["Connector"] = Connector( context, type, a["ConnectorGuid"], null ),
                ["CreatedDateTime"] = a["CreatedDateTime"]?.DeepClone(),
                ["IsModifiable"] = IsModifiable( context, opportunity, a ),
                ["ConnectionRequestId"] = request["Id"]?.DeepClone()
            } ).ToArray() );
        detail["WorkflowTypes"] = new JsonArray( Connections.Array( type, "WorkflowTypes" ).Select( w => new JsonObject
        {
            ["Guid"] = w["Guid"]?.DeepClone(),
            ["IconClass"] = w["IconClass"]?.DeepClone(),
            ["Name"] = w["Name"]?.DeepClone()
        } ).ToArray() );
        detail["PlacementGroupRequirements"] = new JsonArray( Requirements( context, opportunity, request ).Select( r => new JsonObject
        {
            ["Guid"] = r.Requirement["Guid"]?.DeepClone(),
            ["Label"] = r.Requirement["Label"]?.DeepClone(),
            ["IsManual"] = BlockHelpers.Flag( r.Requirement["IsManual"] ),
            ["MeetsGroupRequirement"] = r.Met ? "Meets" : "NotMet",
            ["MustMeetRequirementToAddMember"] = BlockHelpers.Flag( r.Requirement["MustMeetRequirementToAddMember"] )
        } ).ToArray() );

        return detail;
    }

    /// <summary>
    /// Builds the values of <c>RequestViewModelBase</c> of a request.
    /// </summary>
    private static JsonObject Base( JsonObject request )
    {
        return new JsonObject
        {
            ["ConnectorGuid"] = request["ConnectorGuid"]?.DeepClone(),
            ["Comments"] = request["Comments"]?.DeepClone(),
            ["CampusGuid"] = request["CampusGuid"]?.DeepClone(),
            ["PlacementGroupGuid"] = request["PlacementGroupGuid"]?.DeepClone(),
            ["State"] = request["State"]?.DeepClone(),
            ["StatusGuid"] = request["StatusGuid"]?.DeepClone()
        };
    }

    /// <summary>
    /// Gets the requirements of the request's placement group and whether the person meets each
    /// (a manual one when it was checked; another when the person is in its <c>MetPersonGuids</c>).
    /// </summary>
    private static IEnumerable<(JsonObject Requirement, bool Met)> Requirements( BlockActionContext context, JsonObject opportunity, JsonObject request )
    {
        var group = Connections.PlacementGroup( opportunity, BlockHelpers.Text( request["PlacementGroupGuid"] ) );

        return Connections.Array( group, "Requirements" ).Select( r => (r.AsObject(), BlockHelpers.Flag( r["IsManual"] )
            ? Connections.Array( request, "ManualRequirements" ).Any( g => BlockHelpers.AsGuid( g ) == BlockHelpers.AsGuid( r["Guid"] ) )
            : Connections.Array( r.AsObject(), "MetPersonGuids" ).Any( g => BlockHelpers.AsGuid( g ) == BlockHelpers.AsGuid( request["PersonGuid"] ) )) );
    }

    /// <summary>
    /// Tells whether the requirements a member must meet are met (<paramref name="skipManual"/>: the
    /// manual ones are still to be checked).
    /// </summary>
    private static bool CanConnect( BlockActionContext context, JsonObject opportunity, JsonObject request, bool skipManual = false )
    {
        return Requirements( context, opportunity, request ).All( r => r.Met || !BlockHelpers.Flag( r.Requirement["MustMeetRequirementToAddMember"] )
            || skipManual && BlockHelpers.Flag( r.Requirement["IsManual"] ) );
    }

    /// <summary>
    /// Builds the options of an activity (<c>ActivityOptionsViewModel</c>): the type's activity types but the
    /// system ones, and the opportunity's connectors.
    /// </summary>
    private static JsonObject ActivityOptions( BlockActionContext context, JsonObject opportunity )
    {
        var type = TypeOf( context, opportunity );

        return new JsonObject
        {
            ["ActivityTypes"] = new JsonArray( Connections.Array( type, "ActivityTypes" ).Where( t => !BlockHelpers.Flag( t["IsSystem"] ) ).Select( t =>
            {
                var item = Connections.Item( t["Guid"], t["Name"] );

                item["ConnectionTypeGuid"] = type["Guid"]?.DeepClone();

                return item;
            } ).ToArray() ),
            ["Connectors"] = Connectors( context, opportunity )
        };
    }

    /// <summary>
    /// Sets the type, connector and note of an activity from the body's <c>activity</c>; answers an error or null.
    /// </summary>
    private static IResult SetActivity( BlockActionContext context, JsonObject opportunity, JsonObject activity )
    {
        var bag = context.Body["activity"] as JsonObject ?? new JsonObject();
        var type = ActivityType( context, opportunity, bag["ActivityTypeGuid"] );

        if ( type == null || BlockHelpers.Flag( type["IsSystem"] ) || Connections.Connector( opportunity, BlockHelpers.Text( bag["ConnectorGuid"] ) ) == null )
        {
            return BlockActions.Error( 400, "The activity type or connector is not valid." );
        }

        activity["ActivityTypeGuid"] = type["Guid"]?.DeepClone();
        activity["ConnectorGuid"] = bag["ConnectorGuid"]?.DeepClone();
        activity["Note"] = bag["Note"]?.DeepClone();

        return null;
    }

    /// <summary>
    /// Adds an activity of the system activity type of that name, by the signed-in person.
    /// </summary>
    private static void AddSystemActivity( BlockActionContext context, JsonObject opportunity, JsonObject request, string name, string note )
    {
        var type = Connections.Array( TypeOf( context, opportunity ), "ActivityTypes" ).FirstOrDefault( t => ( string ) t["Name"] == name );

        Connections.Array( request, "Activities" ).Add( new JsonObject
        {
            ["Guid"] = Guid.NewGuid().ToString(),
            ["ActivityTypeGuid"] = type?["Guid"]?.DeepClone(),
            ["ConnectorGuid"] = request["ConnectorGuid"]?.DeepClone() ?? context.Person["PersonGuid"]?.DeepClone(),
            ["Note"] = note,
            ["CreatedDateTime"] = DateTimeOffset.UtcNow.ToString( "o" ),
            ["CreatedByPersonGuid"] = context.Person["PersonGuid"]?.DeepClone()
        } );
    }

    /// <summary>
    /// Tells whether the signed-in person may change an activity: not a system one, and added by them (or an administrator).
    /// </summary>
    private static bool IsModifiable( BlockActionContext context, JsonObject opportunity, JsonNode activity )
    {
        var administrators = BlockHelpers.AsGuid( context.Data.Settings["AdministratorGroupGuid"] );

        return !BlockHelpers.Flag( ActivityType( context, opportunity, activity["ActivityTypeGuid"] )?["IsSystem"] )
            && ( ( string ) activity["CreatedByPersonGuid"] == ( string ) context.Person["PersonGuid"]
                || context.Person["SecurityGroupGuids"] is JsonArray groups && groups.Any( g => BlockHelpers.AsGuid( g ) == administrators ) );
    }

    /// <summary>
    /// Gets an activity type of the opportunity's connection type.
    /// </summary>
    private static JsonNode ActivityType( BlockActionContext context, JsonObject opportunity, JsonNode guid )
    {
        return Connections.Array( TypeOf( context, opportunity ), "ActivityTypes" ).FirstOrDefault( t => BlockHelpers.AsGuid( t["Guid"] ) == BlockHelpers.AsGuid( guid ) && guid != null );
    }

    /// <summary>
    /// Gets the connection type of an opportunity.
    /// </summary>
    private static JsonObject TypeOf( BlockActionContext context, JsonObject opportunity ) => Connections.Type( context.Data, BlockHelpers.Text( opportunity["ConnectionTypeGuid"] ) );

    /// <summary>
    /// Builds the opportunity's connectors as <c>List&lt;ConnectorItemViewModel&gt;</c>.
    /// </summary>
    private static JsonArray Connectors( BlockActionContext context, JsonObject opportunity )
    {
        var type = TypeOf( context, opportunity );

        return new JsonArray( Connections.Array( opportunity, "Connectors" ).DistinctBy( c => ( string ) c["PersonGuid"] )
            .Select( c => Connector( context, type, c["PersonGuid"], c["CampusGuid"] ) ).Where( c => c != null ).ToArray() );
    }

    /// <summary>
    /// Builds a <c>ConnectorItemViewModel</c> of a person, or null.
    /// </summary>
    private static JsonObject Connector( BlockActionContext context, JsonObject type, JsonNode personGuid, JsonNode campusGuid )
    {
        var person = Connections.Person( context.Data, personGuid );

        return person == null ? null : new JsonObject
        {
            ["Guid"] = person["PersonGuid"]?.DeepClone(),
            ["FirstName"] = person["NickName"]?.DeepClone() ?? person["FirstName"]?.DeepClone(),
            ["LastName"] = person["LastName"]?.DeepClone(),
            ["PhotoUrl"] = person["PhotoUrl"]?.DeepClone(),
            ["CampusGuid"] = campusGuid?.DeepClone(),
            ["ConnectionTypeGuid"] = type["Guid"]?.DeepClone()
        };
    }

    /// <summary>
    /// Answers JSON.
    /// </summary>
    private static IResult Json( JsonNode node ) => BlockActions.Json( node );
}
