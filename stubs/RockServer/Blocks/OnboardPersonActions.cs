// Stands in for the server side of the OnboardPerson block (block type 9544EE9E-07C2-4F14-9C93-3B16EBF0CC47).
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The OnboardPerson block's actions: send a code (printed to the console, as no SMS or email goes
/// out), verify it, then create or update the person and sign them in.
/// </summary>
public static class OnboardPersonActions
{
    private const string OnboardPersonBlockType = "9544EE9E-07C2-4F14-9C93-3B16EBF0CC47";

    /// <summary>
    /// Sends a code to <c>Request.PhoneNumber</c> or <c>Request.Email</c>; answers <c>SendCodeResponse { State }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( OnboardPersonBlockType, "SendCode" )]
    public static IResult SendCode( BlockActionContext context )
    {
        var request = Request( context );
        var phone = BlockHelpers.Flag( request["SendSms"] ) ? BlockHelpers.Text( request["PhoneNumber"] )?.Trim() : null;
        var email = BlockHelpers.Flag( request["SendEmail"] ) ? BlockHelpers.Text( request["Email"] )?.Trim() : null;

        if ( string.IsNullOrEmpty( phone ) && string.IsNullOrEmpty( email ) )
        {
            return BlockActions.Error( 400, "Enter a mobile number or an email address." );
        }

        var state = Convert.ToHexString( RandomNumberGenerator.GetBytes( 16 ) );
        var code = RandomNumberGenerator.GetInt32( 1000000 ).ToString( "D6" );

        context.Data.Table( "OnboardCodes" )[state] = new JsonObject { ["Code"] = code, ["PhoneNumber"] = phone, ["Email"] = email, ["Verified"] = false };
        Console.WriteLine( $"Onboarding code for {phone ?? email}: {code}" );

        return BlockActions.Json( new JsonObject { ["State"] = state } );
    }

    /// <summary>
    /// Checks <c>Request.Code</c> against the code sent for <c>Request.State</c>; answers
    /// <c>VerifyCodeResponse { State, InitialValues, CreateLogin }</c>, the initial values being those
    /// of the person who already has that phone number or email.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( OnboardPersonBlockType, "VerifyCode" )]
    public static IResult VerifyCode( BlockActionContext context )
    {
        var request = Request( context );
        var state = BlockHelpers.Text( request["State"] ) ?? string.Empty;

        if ( context.Data.Table( "OnboardCodes" )[state] is not JsonObject entry || ( string ) entry["Code"] != BlockHelpers.Text( request["Code"] )?.Trim() )
        {
            return BlockActions.Error( 400, "The code is not correct." );
        }

        entry["Verified"] = true;

        var person = FindPerson( context, entry );
        var initialValues = person == null ? null : new JsonObject
        {
            ["FirstName"] = person["FirstName"]?.DeepClone(),
            ["LastName"] = person["LastName"]?.DeepClone(),
            ["Gender"] = person["Gender"]?.DeepClone(),
            ["BirthDate"] = person["BirthDate"]?.DeepClone(),
            ["Email"] = person["Email"]?.DeepClone(),
            ["MobilePhone"] = person["MobilePhone"]?.DeepClone(),
            ["CampusGuid"] = person["CampusGuid"]?.DeepClone(),
            ["Interests"] = person["Interests"]?.DeepClone()
        };

        return BlockActions.Json( new JsonObject { ["State"] = state, ["InitialValues"] = initialValues, ["CreateLogin"] = person?["Username"] == null } );
    }

    /// <summary>
    /// Creates the person of a verified <c>Request.State</c> from <c>Request.Details</c> (or updates
    /// the person who has that phone number or email) and signs them in; answers
    /// <c>CreatePersonResponse { IsSuccess, Message, Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( OnboardPersonBlockType, "CreatePerson" )]
    public static IResult CreatePerson( BlockActionContext context )
    {
        var request = Request( context );
        var codes = context.Data.Table( "OnboardCodes" );
        var state = BlockHelpers.Text( request["State"] ) ?? string.Empty;
        var details = request["Details"] as JsonObject ?? new JsonObject();

        if ( codes[state] is not JsonObject entry || !BlockHelpers.Flag( entry["Verified"] ) )
        {
            return Failure( "Your phone number or email has not been verified." );
        }

        var person = FindPerson( context, entry );
        var username = BlockHelpers.Text( details["UserName"] )?.Trim();
        var owner = string.IsNullOrEmpty( username ) ? null : context.Data.FindPerson( "Username", username );

        if ( owner != null && owner != person )
        {
            return Failure( $"The username '{username}' is already taken." );
        }

        person ??= context.Data.CreatePerson( new JsonObject { ["NickName"] = details["FirstName"]?.DeepClone() } );

        foreach ( var key in new[] { "FirstName", "LastName", "MobilePhone", "Email" } )
        {
            if ( !string.IsNullOrWhiteSpace( BlockHelpers.Text( details[key] ) ) )
            {
                person[key] = details[key].DeepClone();
            }
        }

        if ( details["Gender"] != null )
        {
            person["Gender"] = BlockHelpers.EnumName( details["Gender"], "Unknown", "Male", "Female" );
        }

        if ( !string.IsNullOrEmpty( username ) )
        {
            person["Username"] = username;
            person["Password"] = details["Password"]?.DeepClone();
        }

        person["BirthDate"] = BlockHelpers.Date( details["BirthDate"] ) ?? person["BirthDate"]?.DeepClone();
        UpdateDetails( person, details );
        codes.Remove( state );

        return BlockActions.Json( new JsonObject { ["IsSuccess"] = true, ["Person"] = LoginActions.SignInPerson( context, person ) } );
    }

    /// <summary>
    /// Updates the signed-in person's campus, interests and push token from <c>details</c>;
    /// answers <c>{ Person }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( OnboardPersonBlockType, "UpdateCurrentPerson" )]
    public static IResult UpdateCurrentPerson( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        UpdateDetails( context.Person, context.Body["details"] as JsonObject ?? new JsonObject() );

        return BlockActions.Json( new JsonObject { ["Person"] = context.Data.ToMobilePerson( context.Person, context.Http.Request.Cookies[".ROCK"] ) } );
    }

    /// <summary>
    /// Gets the request object: <c>Request</c>, or the body itself as older servers got it.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The request.</returns>
    private static JsonObject Request( BlockActionContext context ) => context.Body["Request"] as JsonObject ?? context.Body;

    /// <summary>
    /// Answers a <c>CreatePersonResponse</c> that failed.
    /// </summary>
    /// <param name="message">The message shown to the user.</param>
    /// <returns>The result.</returns>
    private static IResult Failure( string message ) => BlockActions.Json( new JsonObject { ["IsSuccess"] = false, ["Message"] = message } );

    /// <summary>
    /// Finds the person who has the email or mobile phone the code was sent to.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="entry">The code entry.</param>
    /// <returns>The person, or null.</returns>
    private static JsonObject FindPerson( BlockActionContext context, JsonObject entry )
    {
        var phone = Digits( ( string ) entry["PhoneNumber"] );

        return context.Data.FindPerson( "Email", ( string ) entry["Email"] )
            ?? context.Data.People.Select( p => p.AsObject() ).FirstOrDefault( p => phone.Length > 0 && Digits( ( string ) p["MobilePhone"] ) == phone );
    }

    /// <summary>
    /// Keeps the digits of a phone number.
    /// </summary>
    /// <param name="phone">The phone number, may be null.</param>
    /// <returns>The digits.</returns>
    private static string Digits( string phone ) => new( ( phone ?? string.Empty ).Where( char.IsDigit ).ToArray() );

    /// <summary>
    /// Copies the campus (when one was chosen), interests and push token of onboarding details to a person.
    /// </summary>
    /// <param name="person">The person.</param>
    /// <param name="details">The details.</param>
    private static void UpdateDetails( JsonObject person, JsonObject details )
    {
        if ( BlockHelpers.AsGuid( details["CampusGuid"] ) is Guid campusGuid && campusGuid != Guid.Empty )
        {
            person["CampusGuid"] = campusGuid.ToString();
        }

        person["Interests"] = details["Interests"]?.DeepClone() ?? person["Interests"]?.DeepClone();
        person["PushToken"] = details["PushToken"]?.DeepClone() ?? person["PushToken"]?.DeepClone();
    }
}
