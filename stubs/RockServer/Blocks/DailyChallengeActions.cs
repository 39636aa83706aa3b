// Stands in for the server side of the DailyChallengeEntry block (block type B702FF5B-2488-42C7-AAE8-2DD99E82326D).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The DailyChallengeEntry block's actions over the seed's <c>DailyChallenges</c> (each with
/// <c>Days</c> of <c>ChallengeItems</c>; the block names one by <c>Settings.DailyChallengeGuid</c>).
/// A person's challenge starts the day they first open it (less the challenge's <c>StartDaysAgo</c>),
/// one day a day; the values they enter are kept per day.
/// </summary>
public static class DailyChallengeActions
{
    private const string DailyChallengeEntryBlockType = "B702FF5B-2488-42C7-AAE8-2DD99E82326D";

    /// <summary>
    /// Answers today's challenge, the earlier days not completed, and the progress, the number of days completed (<c>ChallengeDataResponse</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DailyChallengeEntryBlockType, "GetChallengeData" )]
    public static IResult GetChallengeData( BlockActionContext context )
    {
        return Answer( context, null );
    }

    /// <summary>
    /// Answers the challenge of one day (<c>DailyChallengeGuid</c>) and the progress (<c>ChallengeDataResponse</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DailyChallengeEntryBlockType, "GetChallengeDataForDay" )]
    public static IResult GetChallengeDataForDay( BlockActionContext context )
    {
        return Answer( context, BlockHelpers.AsGuid( context.Body["DailyChallengeGuid"] ) ?? Guid.Empty );
    }

    /// <summary>
    /// Stores one item of one day (<c>ChallengeDayGuid</c>, <c>ChallengeItemGuid</c>, <c>IsComplete</c>, <c>Value</c>)
    /// for the signed-in person; days not yet started are refused.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( DailyChallengeEntryBlockType, "UpdateChallenge" )]
    public static IResult UpdateChallenge( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var ( days, progress, today ) = Load( context );
        var dayGuid = BlockHelpers.AsGuid( context.Body["ChallengeDayGuid"] );
        var index = days.FindIndex( d => BlockHelpers.AsGuid( d["Guid"] ) == dayGuid );
        var itemGuid = BlockHelpers.AsGuid( context.Body["ChallengeItemGuid"] );

        if ( index < 0 || index > today || !( days[index]["ChallengeItems"] as JsonArray ?? new JsonArray() ).Any( i => BlockHelpers.AsGuid( i["Guid"] ) == itemGuid ) )
        {
            return BlockActions.Error( 400, "This challenge item is not open." );
        }

        var values = progress["Values"].AsObject();
        var dayValues = ( values[dayGuid.ToString()] ??= new JsonObject() ).AsObject();

        dayValues[itemGuid.ToString()] = new JsonObject { ["IsComplete"] = BlockHelpers.Flag( context.Body["IsComplete"] ), ["Value"] = context.Body["Value"]?.DeepClone() };

        return Results.Ok();
    }

    /// <summary>
    /// Answers a <c>ChallengeDataResponse</c>: the day asked for (or today's, with the missed days).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="dayGuid">The day asked for, or null for today.</param>
    /// <returns>The result.</returns>
    private static IResult Answer( BlockActionContext context, Guid? dayGuid )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var ( days, progress, today ) = Load( context );
        var start = DateTime.Parse( ( string ) progress["StartDate"] );
        var index = dayGuid == null ? today : days.FindIndex( d => BlockHelpers.AsGuid( d["Guid"] ) == dayGuid );

        if ( index < 0 )
        {
            return BlockActions.Error( 404, "The challenge day was not found." );
        }

        var challenges = days.Select( ( day, i ) => Day( day, progress ) ).ToList();
        var missedDates = new JsonObject();

        for ( var i = 0; dayGuid == null && i < today; i++ )
        {
            if ( !( bool ) challenges[i]["IsComplete"] )
            {
                missedDates[start.AddDays( i ).ToString( "yyyy-MM-dd'T'00:00:00" )] = challenges[i].DeepClone();
            }
        }

        return BlockActions.Json( new JsonObject
        {
            ["CurrentChallenge"] = challenges[index],
            ["MissedDates"] = missedDates,
            ["Progress"] = challenges.Count( c => ( bool ) c["IsComplete"] ),
            ["TodaysChallengeGuid"] = days[today]["Guid"]?.DeepClone()
        } );
    }

    /// <summary>
    /// Gets the days of the block's challenge, the signed-in person's progress (started now when new)
    /// and the index of today's day.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The days, the progress and today's index.</returns>
    private static ( List<JsonObject> Days, JsonObject Progress, int Today ) Load( BlockActionContext context )
    {
        var challengeGuid = BlockHelpers.AsGuid( BlockHelpers.Settings( context )["DailyChallengeGuid"] );
        var challenge = context.Data.List( "DailyChallenges" ).First( c => BlockHelpers.AsGuid( c["Guid"] ) == challengeGuid );
        var days = challenge["Days"].AsArray().Select( d => d.AsObject() ).ToList();
        var table = context.Data.Table( "DailyChallengeProgress" );
        var key = $"{challengeGuid}:{BlockHelpers.PersonKey( context )}";
        var progress = ( table[key] ??= new JsonObject
        {
            ["StartDate"] = DateTime.Today.AddDays( -BlockHelpers.Number( challenge["StartDaysAgo"] ) ).ToString( "yyyy-MM-dd" ),
            ["Values"] = new JsonObject()
        } ).AsObject();
        var today = ( DateTime.Today - DateTime.Parse( ( string ) progress["StartDate"] ) ).Days;

        return ( days, progress, Math.Clamp( today, 0, days.Count - 1 ) );
    }

    /// <summary>
    /// Builds a <c>DailyChallenge</c> from a day of the seed and the person's values for it.
    /// </summary>
    /// <param name="day">The day.</param>
    /// <param name="progress">The person's progress.</param>
    /// <returns>The challenge.</returns>
    private static JsonObject Day( JsonObject day, JsonObject progress )
    {
        var items = day["ChallengeItems"] as JsonArray ?? new JsonArray();
        var values = progress["Values"][BlockHelpers.AsGuid( day["Guid"] ).ToString()] as JsonObject ?? new JsonObject();

        return new JsonObject
        {
            ["Guid"] = day["Guid"]?.DeepClone(),
            ["HeaderContent"] = day["HeaderContent"]?.DeepClone(),
            ["IsComplete"] = items.Count > 0 && items.All( i => BlockHelpers.Flag( values[BlockHelpers.AsGuid( i["Guid"] ).ToString()]?["IsComplete"] ) ),
            ["ChallengeItems"] = items.DeepClone(),
            ["ChallengeItemValues"] = values.DeepClone(),
            ["AttributeValues"] = day["AttributeValues"]?.DeepClone() ?? new JsonObject()
        };
    }
}
