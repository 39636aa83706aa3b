// Stands in for the server side of the WorkflowEntry block (block type 9116AAD8-CF16-4BCE-B0CF-5B4D565710ED).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The WorkflowEntry block's action: walks a workflow of the seed's <c>WorkflowTypes</c> (the block
/// names one by <c>Settings.WorkflowTypeGuid</c>), one form after another, storing the values entered;
/// each workflow is kept in <c>Workflows</c>.
/// </summary>
public static class WorkflowEntryActions
{
    private const string WorkflowEntryBlockType = "9116AAD8-CF16-4BCE-B0CF-5B4D565710ED";

    /// <summary>
    /// Stores <c>formFields</c> (and <c>personEntryValues</c>) of workflow <c>workflowGuid</c> (a new
    /// workflow when there is none), runs the button <c>formAction</c>, and answers the form to show
    /// next or the completion message (<c>WorkflowForm</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( WorkflowEntryBlockType, "GetNextForm" )]
    public static IResult GetNextForm( BlockActionContext context )
    {
        var typeGuid = BlockHelpers.AsGuid( BlockHelpers.Settings( context )["WorkflowTypeGuid"] );
        var workflowType = context.Data.List( "WorkflowTypes" ).FirstOrDefault( t => BlockHelpers.AsGuid( t["Guid"] ) == typeGuid );
        var workflows = context.Data.Table( "Workflows" );
        var workflowGuid = BlockHelpers.AsGuid( context.Body["workflowGuid"] )?.ToString();

        if ( workflowType == null )
        {
            return BlockActions.Error( 404, "The workflow type was not found." );
        }

        if ( workflowGuid == null || workflows[workflowGuid] is not JsonObject workflow )
        {
            workflowGuid = Guid.NewGuid().ToString();
            workflows[workflowGuid] = workflow = new JsonObject
            {
                ["WorkflowTypeGuid"] = typeGuid.ToString(),
                ["PersonGuid"] = context.Person?["PersonGuid"]?.DeepClone(),
                ["Form"] = 0,
                ["Status"] = "Active",
                ["Values"] = new JsonObject()
            };
        }

        var forms = workflowType["Forms"].AsArray();
        var values = workflow["Values"].AsObject();

        if ( ( string ) workflow["Status"] != "Active" )
        {
            return Message( workflowGuid, "Information", "This form has already been completed." );
        }

        foreach ( var field in ( context.Body["formFields"] as JsonArray ?? new JsonArray() ).OfType<JsonObject>() )
        {
            values[BlockHelpers.Text( field["Key"] ) ?? string.Empty] = field["Value"]?.DeepClone();
        }

        if ( context.Body["personEntryValues"] is JsonObject personEntry )
        {
            workflow["PersonEntry"] = personEntry.DeepClone();
        }

        var form = forms[BlockHelpers.Number( workflow["Form"] )].AsObject();

        if ( BlockHelpers.Text( context.Body["formAction"] ) is string action )
        {
            var button = form["Buttons"].AsArray().FirstOrDefault( b => BlockHelpers.Text( b["Text"] ) == action );
            var missing = form["Fields"].AsArray().FirstOrDefault( f => BlockHelpers.Flag( f["IsRequired"] ) && string.IsNullOrWhiteSpace( BlockHelpers.Text( values[( string ) f["Key"]] ) ) );

            if ( button == null )
            {
                return BlockActions.Error( 400, $"The form has no button '{action}'." );
            }

            if ( BlockHelpers.Text( button["Type"] ) == "Cancel" )
            {
                workflow["Status"] = "Cancelled";

                return Message( workflowGuid, "Information", "The form was cancelled." );
            }

            if ( missing != null )
            {
                return Form( workflowGuid, form, values, new JsonObject { ["Type"] = "Error", ["Title"] = "Required", ["Content"] = $"{missing["Title"]} is required." } );
            }

            workflow["Form"] = BlockHelpers.Number( workflow["Form"] ) + 1;

            if ( BlockHelpers.Number( workflow["Form"] ) >= forms.Count )
            {
                workflow["Status"] = "Completed";

                return Message( workflowGuid, "Xaml", BlockHelpers.Merge( BlockHelpers.Text( workflowType["CompletionMessage"] ), new JsonObject { ["Values"] = values.DeepClone() } ) );
            }

            form = forms[BlockHelpers.Number( workflow["Form"] )].AsObject();
        }

        return Form( workflowGuid, form, values, null );
    }

    /// <summary>
    /// Answers a form of the workflow with the values stored so far.
    /// </summary>
    /// <param name="workflowGuid">The workflow guid.</param>
    /// <param name="form">The form of the seed.</param>
    /// <param name="values">The values stored so far.</param>
    /// <param name="message">The message to show with it, or null.</param>
    /// <returns>The result.</returns>
    private static IResult Form( string workflowGuid, JsonObject form, JsonObject values, JsonObject message )
    {
        var fields = form["Fields"].AsArray().Select( f =>
        {
            var field = f.DeepClone().AsObject();

            // An attribute with no value yet has its default value, an empty one unless the seed gives one.
            field["Value"] = values[( string ) field["Key"]]?.DeepClone() ?? field["Value"]?.DeepClone() ?? string.Empty;
            field["ConfigurationValues"] ??= new JsonObject();

            return ( JsonNode ) field;
        } );

        return BlockActions.Json( new JsonObject
        {
            ["WorkflowGuid"] = workflowGuid,
            ["HeaderHtml"] = form["HeaderHtml"]?.DeepClone(),
            ["FooterHtml"] = form["FooterHtml"]?.DeepClone(),
            ["Fields"] = new JsonArray( fields.ToArray() ),
            ["Buttons"] = form["Buttons"].DeepClone(),
            ["Message"] = message
        } );
    }

    /// <summary>
    /// Answers a form with no fields or buttons, only a message.
    /// </summary>
    /// <param name="workflowGuid">The workflow guid.</param>
    /// <param name="type">The message type (Error, Warning, Information, Xaml).</param>
    /// <param name="content">The message.</param>
    /// <returns>The result.</returns>
    private static IResult Message( string workflowGuid, string type, string content )
    {
        return BlockActions.Json( new JsonObject
        {
            ["WorkflowGuid"] = workflowGuid,
            ["Fields"] = new JsonArray(),
            ["Buttons"] = new JsonArray(),
            ["Message"] = new JsonObject { ["Type"] = type, ["Content"] = content }
        } );
    }
}
