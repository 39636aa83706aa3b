// Stands in for the server side of the Login block (block type 6006FE32-DC01-4B1C-A9B8-EE172451F4C5)
// and of the RegisterAccount block (block type 2A71FDA2-5204-418F-858E-693A1F4E9A49).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The Login block's actions: sign in with a username and password, or with an external provider;
/// and the RegisterAccount block's: create a person with a login, then sign in.
/// </summary>
public static class LoginActions
{
    private const string LoginBlockType = "6006FE32-DC01-4B1C-A9B8-EE172451F4C5";

    private const string RegisterAccountBlockType = "2A71FDA2-5204-418F-858E-693A1F4E9A49";

    /// <summary>
    /// Signs in with <c>username</c> and <c>password</c>; answers <c>MobileLoginResult { Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( LoginBlockType, "MobileLogin" )]
    [BlockAction( RegisterAccountBlockType, "MobileLogin" )]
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

        var externalKey = $"{BlockHelpers.EnumName( context.Body["provider"], "Auth0", "Entra" )}:{userInfo["ForeignKey"]}";
        var person = context.Data.People.Select( p => p.AsObject() )
            .FirstOrDefault( p => p["ExternalKeys"] is JsonArray keys && keys.Any( k => ( string ) k == externalKey ) )
            ?? context.Data.FindPerson( "Email", ( string ) userInfo["Email"] );

        person ??= context.Data.CreatePerson( new JsonObject
        {
            ["FirstName"] = userInfo["FirstName"]?.DeepClone(),
            ["NickName"] = ( userInfo["NickName"] ?? userInfo["FirstName"] )?.DeepClone(),
            ["LastName"] = userInfo["LastName"]?.DeepClone(),
            ["Email"] = userInfo["Email"]?.DeepClone()
        } );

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
    /// Creates a person with a login from <c>account</c> (<c>AccountData</c>; the older servers' key
    /// <c>Account</c> matches too) and signs them in; a username already taken is refused.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result: <c>{ Person }</c>.</returns>
    [BlockAction( RegisterAccountBlockType, "RegisterUser" )]
    public static IResult RegisterUser( BlockActionContext context )
    {
        var account = context.Body["account"] as JsonObject;
        var username = BlockHelpers.Text( account?["Username"] )?.Trim();

        if ( string.IsNullOrEmpty( username ) || string.IsNullOrEmpty( BlockHelpers.Text( account["Password"] ) ) )
        {
            return BlockActions.Error( 400, "A username and password are required." );
        }

        if ( context.Data.FindPerson( "Username", username ) != null )
        {
            return BlockActions.Error( 400, $"The username '{username}' is already taken." );
        }

        var person = context.Data.CreatePerson( new JsonObject
        {
            ["Username"] = username,
            ["Password"] = account["Password"]?.DeepClone(),
            ["FirstName"] = account["FirstName"]?.DeepClone(),
            ["NickName"] = account["FirstName"]?.DeepClone(),
            ["LastName"] = account["LastName"]?.DeepClone(),
            ["Gender"] = BlockHelpers.EnumName( account["Gender"], "Unknown", "Male", "Female" ),
            ["BirthDate"] = BlockHelpers.Date( account["BirthDate"] ),
            ["CampusGuid"] = account["Campus"]?.DeepClone(),
            ["Email"] = account["Email"]?.DeepClone(),
            ["MobilePhone"] = account["MobilePhone"]?.DeepClone()
        } );

        return SignIn( context, person );
    }

    /// <summary>
    /// Signs the person in, sets the <c>.ROCK</c> cookie and answers <c>{ Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>The result.</returns>
    public static IResult SignIn( BlockActionContext context, JsonObject person )
    {
        return BlockActions.Json( new JsonObject { ["Person"] = SignInPerson( context, person ) } );
    }

    /// <summary>
    /// Signs the person in and sets the <c>.ROCK</c> cookie.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>The person as the app reads it, with its auth token.</returns>
    public static JsonObject SignInPerson( BlockActionContext context, JsonObject person )
    {
        var token = context.Data.SignIn( person );

        context.Http.Response.Cookies.Append( ".ROCK", token );

        return context.Data.ToMobilePerson( person, token );
    }
}
