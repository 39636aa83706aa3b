// Stands in for the server side of the Content block (block type 7258A210-E936-4260-B573-9FA1193AD9E2).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The Content block's actions. The initial content is the configured <c>Content</c> merged with
/// the person, the page parameters and the block's stored values; callbacks are answered from the
/// block's <c>Settings.Callbacks</c>: <c>{ "Name": { "Content", "Command", "CommandParameter", "Save", "Increment" } }</c>.
/// </summary>
public static class ContentActions
{
    private const string ContentBlockType = "7258A210-E936-4260-B573-9FA1193AD9E2";

    /// <summary>
    /// Answers the dynamic content (<c>CallbackResponse</c>), or a <c>RedirectPage</c> command
    /// to <c>Settings.AnonymousRedirect</c> when nobody is signed in.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ContentBlockType, "GetInitialContent" )]
    public static IResult GetInitialContent( BlockActionContext context )
    {
        var redirect = BlockHelpers.Text( BlockHelpers.Settings( context )["AnonymousRedirect"] );

        if ( context.Person == null && redirect != null )
        {
            return BlockActions.Json( new JsonObject { ["Command"] = "RedirectPage", ["CommandParameter"] = redirect } );
        }

        return Respond( context, new JsonObject(), new JsonObject() );
    }

    /// <summary>
    /// Answers a callback <c>{ Command, Parameters }</c> from a button of the content.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ContentBlockType, "GetCallbackContent" )]
    public static IResult GetCallbackContent( BlockActionContext context )
    {
        return Callback( context, BlockHelpers.Text( context.Body["Command"] ), context.Body["Parameters"] as JsonObject ?? new JsonObject() );
    }

    /// <summary>
    /// Answers a direct action (a callback named <c>:Name</c>), its body being the parameters.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ContentBlockType, "*" )]
    public static IResult DirectAction( BlockActionContext context )
    {
        return Callback( context, context.Action, context.Body );
    }

    /// <summary>
    /// Runs the configured callback: saves its parameters or counts up a value when it says so,
    /// then answers its command, or its content (the block's content when it has none).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="name">The callback name.</param>
    /// <param name="parameters">The parameters sent with it.</param>
    /// <returns>The result.</returns>
    private static IResult Callback( BlockActionContext context, string name, JsonObject parameters )
    {
        var callbacks = BlockHelpers.Settings( context )["Callbacks"] as JsonObject;
        var callback = callbacks?.FirstOrDefault( c => string.Equals( c.Key, name, StringComparison.OrdinalIgnoreCase ) ).Value as JsonObject;

        if ( callback == null )
        {
            return BlockActions.Json( new JsonObject { ["Error"] = $"This content has no action '{name}'." } );
        }

        var values = BlockValues( context );

        if ( BlockHelpers.Flag( callback["Save"] ) )
        {
            foreach ( var pair in parameters )
            {
                values[pair.Key] = pair.Value?.DeepClone();
            }
        }

        if ( BlockHelpers.Text( callback["Increment"] ) is string counter )
        {
            values[counter] = BlockHelpers.Number( values[counter] ) + 1;
        }

        return Respond( context, callback, parameters );
    }

    /// <summary>
    /// Answers a <c>CallbackResponse</c>: the command of the callback, or its content merged.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="callback">The callback (empty for the initial content).</param>
    /// <param name="parameters">The parameters of the request.</param>
    /// <returns>The result.</returns>
    private static IResult Respond( BlockActionContext context, JsonObject callback, JsonObject parameters )
    {
        var fields = BlockHelpers.MergeFields( context );

        fields["Parameters"] = parameters.DeepClone();
        fields["Values"] = BlockValues( context ).DeepClone();

        if ( BlockHelpers.Text( callback["Command"] ) is string command )
        {
            return BlockActions.Json( new JsonObject { ["Command"] = command, ["CommandParameter"] = BlockHelpers.Merge( BlockHelpers.Text( callback["CommandParameter"] ), fields ) } );
        }

        var content = BlockHelpers.Text( callback["Content"] ) ?? BlockHelpers.Text( context.Block["ConfigurationValues"]["Content"] );

        return BlockActions.Json( new JsonObject { ["Content"] = BlockHelpers.Merge( content, fields ) } );
    }

    /// <summary>
    /// Gets the values stored for the block by its callbacks.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The values.</returns>
    private static JsonObject BlockValues( BlockActionContext context )
    {
        var table = context.Data.Table( "ContentValues" );
        var key = ( string ) context.Block["BlockGuid"];

        return ( table[key] ??= new JsonObject() ).AsObject();
    }
}
