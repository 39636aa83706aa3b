// Stands in for the server side of the live experience blocks: InteractiveExperienceOccurrences
// (c45ba1c6-ce7f-4c37-82bf-a86d28bb28fe) and LiveExperience (969EB376-281C-41D8-B7E9-A183DEA751DB).
using System.Security;
using System.Text;
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The live experience actions over the data's <c>Experiences</c> ({ Guid, Name, Description, OccurrenceKey, Url,
/// DaysOfWeek (none: every day), StartTime, EndTime, CampusGuid, RequiresSignIn }) and the viewers who joined.
/// </summary>
public static class ExperienceActions
{
    private const string OccurrencesBlockType = "c45ba1c6-ce7f-4c37-82bf-a86d28bb28fe";

    private const string LiveBlockType = "969EB376-281C-41D8-B7E9-A183DEA751DB";

    /// <summary>
    /// Answers a <c>CallbackResponse</c> whose content lists the experiences running now for the person (those of
    /// another campus left out), each with its viewer count and a button to join it on <c>Settings.LiveExperiencePageGuid</c>,
    /// or to sign in when it requires it.
    /// </summary>
    [BlockAction( OccurrencesBlockType, "GetContent" )]
    public static IResult GetContent( BlockActionContext context )
    {
        var livePage = BlockHelpers.Text( BlockHelpers.Settings( context )["LiveExperiencePageGuid"] );
        var campusGuid = context.Person?["CampusGuid"];
        var running = NotesHelpers.Items( context.Data, "Experiences" )
            .Where( e => IsRunning( e ) && ( e["CampusGuid"] == null || campusGuid == null || NotesHelpers.Same( e["CampusGuid"], campusGuid ) ) )
            .ToList();
        var content = new StringBuilder( "<StackLayout Spacing=\"12\" Padding=\"16\">" );

        if ( running.Count == 0 )
        {
            content.Append( "<Label Text=\"No experiences are running right now.\" />" );
        }

        foreach ( var experience in running )
        {
            var viewers = NotesHelpers.Items( context.Data, "ExperienceViewers" ).Count( v => NotesHelpers.Same( v["OccurrenceKey"], experience["OccurrenceKey"] ) );
            var button = BlockHelpers.Flag( experience["RequiresSignIn"] ) && context.Person == null
                ? "<Button Text=\"Sign in to join\" Command=\"{Binding InteractiveExperienceOccurrences.Login}\" />"
                : $"<Button Text=\"Join\" Command=\"{{Binding PushPage}}\" CommandParameter=\"{livePage}?InteractiveExperienceOccurrenceKey={Uri.EscapeDataString( ( string ) experience["OccurrenceKey"] )}\" />";

            content.Append( $"<Label Text=\"{SecurityElement.Escape( ( string ) experience["Name"] )}\" FontSize=\"20\" />" )
                .Append( $"<Label Text=\"{SecurityElement.Escape( ( string ) experience["Description"] )} ({viewers} taking part)\" />" )
                .Append( button );
        }

        return BlockActions.Json( new JsonObject { ["Content"] = content.Append( "</StackLayout>" ).ToString() } );
    }

    /// <summary>
    /// Joins the running experience <c>OccurrenceKey</c>: keeps a viewer (device, person, location) and answers
    /// <c>{ Token, Url }</c>.
    /// </summary>
    [BlockAction( LiveBlockType, "JoinExperience" )]
    public static IResult JoinExperience( BlockActionContext context )
    {
        var experience = NotesHelpers.Find( context.Data, "Experiences", context.Body["OccurrenceKey"], "OccurrenceKey" );

        if ( experience == null || !IsRunning( experience ) )
        {
            return BlockActions.Error( 404, "This experience is not running now." );
        }

        if ( BlockHelpers.Flag( experience["RequiresSignIn"] ) && context.Person == null )
        {
            return BlockActions.Error( 401, "Sign in to join this experience." );
        }

        var token = Convert.ToHexString( Guid.NewGuid().ToByteArray() );

        NotesHelpers.Store( context.Data, "ExperienceViewers" ).Add( new JsonObject
        {
            ["Token"] = token,
            ["OccurrenceKey"] = experience["OccurrenceKey"]?.DeepClone(),
            ["PersonGuid"] = context.Person?["PersonGuid"]?.DeepClone(),
            ["PersonalDeviceGuid"] = context.Body["PersonalDeviceGuid"]?.DeepClone(),
            ["Latitude"] = context.Body["Latitude"]?.DeepClone(),
            ["Longitude"] = context.Body["Longitude"]?.DeepClone(),
            ["JoinedDateTime"] = NotesHelpers.DateText( DateTime.Now )
        } );

        return BlockActions.Json( new JsonObject { ["Token"] = token, ["Url"] = experience["Url"]?.DeepClone() } );
    }

    /// <summary>
    /// Leaves the experience joined with <c>Token</c>.
    /// </summary>
    [BlockAction( LiveBlockType, "LeaveExperience" )]
    public static IResult LeaveExperience( BlockActionContext context )
    {
        var viewer = NotesHelpers.Find( context.Data, "ExperienceViewers", context.Body["Token"], "Token" );

        if ( viewer == null )
        {
            return BlockActions.Error( 404, "That viewer token is not known." );
        }

        NotesHelpers.Store( context.Data, "ExperienceViewers" ).Remove( viewer );

        return Results.Ok();
    }

    /// <summary>
    /// Tells whether an experience runs now: on one of its days, between its start and end times.
    /// </summary>
    private static bool IsRunning( JsonObject experience )
    {
        var now = DateTime.Now;
        var days = experience["DaysOfWeek"] as JsonArray;

        return ( days == null || days.Any( d => NotesHelpers.Same( d, now.DayOfWeek.ToString() ) ) )
            && now.TimeOfDay >= TimeSpan.Parse( ( string ) experience["StartTime"] )
            && now.TimeOfDay < TimeSpan.Parse( ( string ) experience["EndTime"] );
    }
}
