// Stands in for the server side of the Login block (block type 6006FE32-DC01-4B1C-A9B8-EE172451F4C5).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The Login block's actions: sign in with a username and password, or with an external provider.
/// </summary>
public static class LoginActions
{
    private const string LoginBlockType = "6006FE32-DC01-4B1C-A9B8-EE172451F4C5";

    /// <summary>
    /// Signs in with <c>username</c> and <c>password</c>; answers <c>MobileLoginResult { Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( LoginBlockType, "MobileLogin" )]
    public static IResult MobileLogin( BlockActionContext context )
    {
        var person = context.Data.FindPersonByLogin( ( string ) context.Body["username"], ( string ) context.Body["password"] );

        if ( person == null )
        {
            return BlockActions.Error( 401, "The username or password is not correct." );
        }

        return SignIn( context, person );
    }

    /// <summary>
    /// Signs in a person an external provider vouched for (<c>userInfo</c>, <c>provider</c>):
    /// the person linked to that provider's key, else the one with that email, else a new person.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( LoginBlockType, "ProcessExternalLogin" )]
    public static IResult ProcessExternalLogin( BlockActionContext context )
    {
        if ( context.Body["userInfo"] is not JsonObject userInfo || string.IsNullOrWhiteSpace( ( string ) userInfo["ForeignKey"] ) )
        {
            return BlockActions.Error( 400, "The external login has no user information." );
        }

        var externalKey = $"{context.Body["provider"]}:{userInfo["ForeignKey"]}";
        var person = context.Data.People.Select( p => p.AsObject() )
            .FirstOrDefault( p => p["ExternalKeys"] is JsonArray keys && keys.Any( k => ( string ) k == externalKey ) )
            ?? context.Data.FindPerson( "Email", ( string ) userInfo["Email"] );

        if ( person == null )
        {
            person = new JsonObject
            {
                ["PersonGuid"] = Guid.NewGuid().ToString(),
                ["PersonAliasGuid"] = Guid.NewGuid().ToString(),
                ["PersonId"] = context.Data.People.Max( p => ( int? ) p["PersonId"] ?? 0 ) + 1,
                ["FirstName"] = userInfo["FirstName"]?.DeepClone(),
                ["NickName"] = ( userInfo["NickName"] ?? userInfo["FirstName"] )?.DeepClone(),
                ["LastName"] = userInfo["LastName"]?.DeepClone(),
                ["Email"] = userInfo["Email"]?.DeepClone()
            };
            person["PersonAliasId"] = person["PersonId"].DeepClone();
            context.Data.People.Add( person );
        }

        if ( person["ExternalKeys"] is not JsonArray externalKeys )
        {
            person["ExternalKeys"] = externalKeys = new JsonArray();
        }

        if ( !externalKeys.Any( k => ( string ) k == externalKey ) )
        {
            externalKeys.Add( externalKey );
        }

        return SignIn( context, person );
    }

    /// <summary>
    /// Signs the person in, sets the <c>.ROCK</c> cookie and answers <c>{ Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>The result.</returns>
    private static IResult SignIn( BlockActionContext context, JsonObject person )
    {
        var token = context.Data.SignIn( person );

        context.Http.Response.Cookies.Append( ".ROCK", token );

        return BlockActions.Json( new JsonObject { ["Person"] = context.Data.ToMobilePerson( person, token ) } );
    }
}
