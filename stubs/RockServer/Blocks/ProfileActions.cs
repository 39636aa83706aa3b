// Stands in for the server side of the person blocks: ProfileDetails (66B2B513-1C71-4E6B-B4BE-C4EF90E1899C),
// PersonProfile (F97E2359-BB2D-4534-821D-870F853CA5CC) and AttributeValues (DF110543-C295-4DD9-B06E-82640AC63610).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions that show and change people: profile details, the person profile and the
/// person's attribute values (defined by the seed's <c>PersonAttributes</c>).
/// </summary>
public static class ProfileActions
{
    private const string ProfileDetailsBlockType = "66B2B513-1C71-4E6B-B4BE-C4EF90E1899C";

    private const string PersonProfileBlockType = "F97E2359-BB2D-4534-821D-870F853CA5CC";

    private const string AttributeValuesBlockType = "DF110543-C295-4DD9-B06E-82640AC63610";

    private static readonly string[] Genders = { "Unknown", "Male", "Female" };

    private static readonly Guid[] FileFieldTypes = { Guid.Parse( "6F9E2DD0-E39E-4602-ADF9-EB710A75304A" ), Guid.Parse( "97F8157D-A8C8-4AB3-96A2-9CB2A9049E6D" ) };

    private static readonly string[] CommunicationTypes = { "RecipientPreference", "Email", "SMS", "PushNotification" };

    /// <summary>
    /// Answers the person <c>PersonGuid</c> as a <c>MobilePerson</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ProfileDetailsBlockType, "GetMobilePersonProfileDetails" )]
    public static IResult GetMobilePersonProfileDetails( BlockActionContext context )
    {
        var person = context.Data.FindPerson( "PersonGuid", BlockHelpers.Text( context.Body["PersonGuid"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        return person == null ? BlockActions.Error( 404, "The person was not found." ) : BlockActions.Json( context.Data.ToMobilePerson( person, null ) );
    }

    /// <summary>
    /// Changes the signed-in person from <c>profile</c> (a <c>MobilePerson</c>; null values are
    /// fields not shown); answers the person with their auth token.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ProfileDetailsBlockType, "UpdateProfile" )]
    public static IResult UpdateProfile( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        UpdateFromProfile( context.Person, context.Body["profile"] as JsonObject ?? new JsonObject() );

        return BlockActions.Json( context.Data.ToMobilePerson( context.Person, context.Http.Request.Cookies[".ROCK"] ) );
    }

    /// <summary>
    /// Changes the person <c>personGuid</c> from <c>profile</c>; answers the person.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ProfileDetailsBlockType, "UpdatePersonProfile" )]
    public static IResult UpdatePersonProfile( BlockActionContext context )
    {
        var person = context.Data.FindPerson( "PersonGuid", BlockHelpers.Text( context.Body["personGuid"] ) );

        if ( person == null || !CanEdit( context, person ) )
        {
            return BlockActions.Error( 403, "You may not edit this person." );
        }

        UpdateFromProfile( person, context.Body["profile"] as JsonObject ?? new JsonObject() );

        return BlockActions.Json( context.Data.ToMobilePerson( person, null ) );
    }

    /// <summary>
    /// Answers the profile (<c>ResponseBag</c>) of the page's person (<c>PersonGuid</c>) or of the signed-in person.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "GetPersonProfileData" )]
    public static IResult GetPersonProfileData( BlockActionContext context )
    {
        var person = ProfilePerson( context );

        if ( person == null )
        {
            return context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Error( 404, "The person was not found." );
        }

        var settings = BlockHelpers.Settings( context );
        var fields = BlockHelpers.MergeFields( context );
        fields["Person"] = context.Data.ToMobilePerson( person, null );

        var phoneNumbers = PhoneTypes( context ).Select( type =>
        {
            var options = person["PhoneOptions"]?[( string ) type["Value"]];

            return new JsonObject
            {
                ["Guid"] = type["Guid"]?.DeepClone(),
                ["TypeGuid"] = type["Guid"]?.DeepClone(),
                ["TypeValue"] = type["Value"]?.DeepClone(),
                ["PhoneNumber"] = person[( string ) type["Key"]]?.DeepClone(),
                ["IsSmsEnabled"] = BlockHelpers.Flag( options?["IsSmsEnabled"] ?? type["IsSmsEnabled"] ),
                ["IsUnlisted"] = BlockHelpers.Flag( options?["IsUnlisted"] ),
                ["CountryCode"] = options?["CountryCode"]?.DeepClone() ?? "1"
            };
        } );
        var maritalStatus = context.Data.List( "DefinedValues" ).FirstOrDefault( v => ( string ) v["Guid"] == ( string ) person["MaritalStatus"] );
        var age = BlockHelpers.Age( person["BirthDate"] );

        return BlockActions.Json( new JsonObject
        {
            ["HeaderTemplate"] = BlockHelpers.Merge( BlockHelpers.Text( settings["HeaderTemplate"] ), fields ),
            ["BadgeBarTemplate"] = BlockHelpers.Merge( BlockHelpers.Text( settings["BadgeBarTemplate"] ), fields ),
            ["CustomActionsTemplate"] = BlockHelpers.Merge( BlockHelpers.Text( settings["CustomActionsTemplate"] ), fields ),
            ["ContactInformation"] = new JsonObject
            {
                ["PhoneNumbers"] = new JsonArray( phoneNumbers.ToArray() ),
                ["Email"] = new JsonObject
                {
                    ["Email"] = person["Email"]?.DeepClone(),
                    ["EmailPreference"] = person["EmailPreference"]?.DeepClone() ?? "EmailAllowed",
                    ["IsActive"] = person["EmailIsActive"]?.DeepClone() ?? true
                },
                ["CommunicationPreference"] = person["CommunicationPreference"]?.DeepClone() ?? "Email"
            },
            ["DemographicInformation"] = new JsonObject
            {
                ["BirthDate"] = person["BirthDate"]?.DeepClone(),
                ["Gender"] = person["Gender"]?.DeepClone(),
                ["MaritalStatus"] = maritalStatus?["Value"]?.DeepClone(),
                ["AnniversaryDate"] = person["AnniversaryDate"]?.DeepClone(),
                ["FormattedAge"] = age == null ? null : $"{age} yrs old",
                ["IsDeceased"] = person["DeceasedDate"] != null
            },
            ["PersonInformation"] = new JsonObject
            {
                ["Guid"] = person["PersonGuid"]?.DeepClone(),
                ["PrimaryAliasGuid"] = person["PersonAliasGuid"]?.DeepClone(),
                ["CanEdit"] = CanEdit( context, person ),
                ["IsFollowed"] = IsFollowed( context, person ),
                ["FirstName"] = person["FirstName"]?.DeepClone(),
                ["NickName"] = person["NickName"]?.DeepClone(),
                ["LastName"] = person["LastName"]?.DeepClone(),
                ["ConnectionStatus"] = person["ConnectionStatus"]?.DeepClone(),
                ["RecordStatus"] = person["RecordStatus"]?.DeepClone(),
                ["InactiveReason"] = person["InactiveReason"]?.DeepClone(),
                ["Suffix"] = person["Suffix"]?.DeepClone(),
                ["DeceasedDate"] = person["DeceasedDate"]?.DeepClone(),
                ["InactiveNote"] = person["InactiveNote"]?.DeepClone(),
                ["Gender"] = person["Gender"]?.DeepClone(),
                ["Grade"] = person["Grade"]?.DeepClone(),
                ["MaritalStatus"] = person["MaritalStatus"]?.DeepClone(),
                ["AnniversaryDate"] = person["AnniversaryDate"]?.DeepClone(),
                ["BirthDate"] = person["BirthDate"]?.DeepClone(),
                ["PhotoUrl"] = person["PhotoUrl"]?.DeepClone(),
                ["CommunicationPreference"] = person["CommunicationPreference"]?.DeepClone() ?? "Email"
            }
        } );
    }

    /// <summary>
    /// Follows the profile's person, or stops following them; answers <c>FollowResponseBag { IsFollowed }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "ToggleFollow" )]
    public static IResult ToggleFollow( BlockActionContext context )
    {
        var person = ProfilePerson( context );

        if ( context.Person == null || person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( context.Person["Following"] is not JsonArray following )
        {
            context.Person["Following"] = following = new JsonArray();
        }

        var followed = following.FirstOrDefault( g => ( string ) g == ( string ) person["PersonGuid"] );

        if ( followed != null )
        {
            following.Remove( followed );
        }
        else
        {
            following.Add( ( string ) person["PersonGuid"] );
        }

        return BlockActions.Json( new JsonObject { ["IsFollowed"] = followed == null } );
    }

    /// <summary>
    /// Changes the profile's person's email from <c>EmailInfoBag { Email, EmailPreference, IsActive }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "UpdatePersonEmail" )]
    public static IResult UpdatePersonEmail( BlockActionContext context )
    {
        return UpdateProfilePerson( context, ( person, body ) =>
        {
            var bag = body["EmailInfoBag"] as JsonObject ?? new JsonObject();

            person["Email"] = bag["Email"]?.DeepClone();
            person["EmailPreference"] = BlockHelpers.EnumName( bag["EmailPreference"], "EmailAllowed", "NoMassEmails", "DoNotEmail" );
            person["EmailIsActive"] = BlockHelpers.Flag( bag["IsActive"] );
        } );
    }

    /// <summary>
    /// Changes one phone number of the profile's person from <c>PhoneNumberBag</c> (its type by <c>TypeGuid</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "UpdatePersonPhoneNumber" )]
    public static IResult UpdatePersonPhoneNumber( BlockActionContext context )
    {
        var bag = context.Body["PhoneNumberBag"] as JsonObject ?? new JsonObject();
        var type = PhoneTypes( context ).FirstOrDefault( t => BlockHelpers.AsGuid( t["Guid"] ) == BlockHelpers.AsGuid( bag["TypeGuid"] ) );

        if ( type == null )
        {
            return BlockActions.Error( 400, "The phone number type is not known." );
        }

        return UpdateProfilePerson( context, ( person, body ) =>
        {
            if ( person["PhoneOptions"] is not JsonObject options )
            {
                person["PhoneOptions"] = options = new JsonObject();
            }

            person[( string ) type["Key"]] = bag["PhoneNumber"]?.DeepClone();
            options[( string ) type["Value"]] = new JsonObject
            {
                ["IsSmsEnabled"] = BlockHelpers.Flag( bag["IsSmsEnabled"] ),
                ["IsUnlisted"] = BlockHelpers.Flag( bag["IsUnlisted"] ),
                ["CountryCode"] = bag["CountryCode"]?.DeepClone()
            };
        } );
    }

    /// <summary>
    /// Changes the profile's person's communication preference from <c>CommunicationType</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "UpdatePersonCommunicationPreference" )]
    public static IResult UpdatePersonCommunicationPreference( BlockActionContext context )
    {
        return UpdateProfilePerson( context, ( person, body ) => person["CommunicationPreference"] = BlockHelpers.EnumName( body["CommunicationType"], CommunicationTypes ) );
    }

    /// <summary>
    /// Changes the person of <c>PersonBag</c> (names, statuses, dates, gender).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( PersonProfileBlockType, "UpdatePerson" )]
    public static IResult UpdatePerson( BlockActionContext context )
    {
        var bag = context.Body["PersonBag"] as JsonObject ?? new JsonObject();
        var person = context.Data.FindPerson( "PersonGuid", BlockHelpers.Text( bag["Guid"] ) );

        if ( person == null || !CanEdit( context, person ) )
        {
            return BlockActions.Error( 403, "You may not edit this person." );
        }

        if ( string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["FirstName"] ) ) || string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["LastName"] ) ) )
        {
            return BlockActions.Error( 400, "A first and last name are required." );
        }

        foreach ( var key in new[] { "FirstName", "NickName", "LastName", "Suffix", "ConnectionStatus", "RecordStatus", "InactiveReason", "InactiveNote", "MaritalStatus", "Grade", "AnniversaryDate", "DeceasedDate" } )
        {
            person[key] = bag[key]?.DeepClone();
        }

        // The edit sheet leaves the nick name blank when it is the first name.
        if ( string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["NickName"] ) ) )
        {
            person["NickName"] = bag["FirstName"]?.DeepClone();
        }

        person["BirthDate"] = BlockHelpers.Date( bag["BirthDate"] );
        person["Gender"] = BlockHelpers.EnumName( bag["Gender"], Genders );

        return Results.Ok();
    }

    /// <summary>
    /// Answers the signed-in person's attribute values (<c>List&lt;AttributeField&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AttributeValuesBlockType, "GetAttributeValueData" )]
    public static IResult GetAttributeValueData( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var fields = context.Data.List( "PersonAttributes" ).Select( attribute =>
        {
            var field = attribute.DeepClone().AsObject();
            var value = context.Person["AttributeValues"]?[( string ) attribute["Key"]];

            field["Value"] = value?["Value"]?.DeepClone();
            field["FormattedValue"] = value?["FormattedValue"]?.DeepClone();
            field["CanEdit"] = true;

            return field;
        } );

        return BlockActions.Json( new JsonArray( fields.ToArray() ) );
    }

    /// <summary>
    /// Changes one attribute value (<c>attributeGuid</c>, <c>key</c>, <c>value</c>) of the signed-in
    /// person; answers <c>UpdateAttributeResponseBag { FormattedValue }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( AttributeValuesBlockType, "UpdateAttributeValue" )]
    public static IResult UpdateAttributeValue( BlockActionContext context )
    {
        var attribute = context.Data.List( "PersonAttributes" )
            .FirstOrDefault( a => BlockHelpers.AsGuid( a["AttributeGuid"] ) == BlockHelpers.AsGuid( context.Body["attributeGuid"] ) || ( string ) a["Key"] == BlockHelpers.Text( context.Body["key"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( attribute == null )
        {
            return BlockActions.Error( 404, "The attribute was not found." );
        }

        var value = BlockHelpers.Text( context.Body["value"] ) ?? string.Empty;

        if ( BlockHelpers.Flag( attribute["IsRequired"] ) && value.Trim().Length == 0 )
        {
            return BlockActions.Error( 400, $"{attribute["Title"]} is required." );
        }

        if ( FileFieldTypes.Contains( BlockHelpers.AsGuid( attribute["FieldTypeGuid"] ) ?? Guid.Empty ) )
        {
            value = KeepFile( context.Data, value );
        }

        var formattedValue = Format( attribute, value );

        if ( context.Person["AttributeValues"] is not JsonObject values )
        {
            context.Person["AttributeValues"] = values = new JsonObject();
        }

        values[( string ) attribute["Key"]] = new JsonObject { ["Value"] = value, ["FormattedValue"] = formattedValue };

        return BlockActions.Json( new JsonObject { ["FormattedValue"] = formattedValue } );
    }

    /// <summary>
    /// Keeps the uploaded file a File or Image field sends (<c>{ value: file name, guid: uploaded file }</c>): it is
    /// no longer temporary, and the stored value is <c>{ value: file guid, text: file name }</c>, as the field reads it
    /// back. A file that was not uploaded is no value.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="value">The value the field sent.</param>
    /// <returns>The value to store.</returns>
    private static string KeepFile( RockData data, string value )
    {
        var sent = value.TrimStart().StartsWith( '{' ) ? JsonNode.Parse( value ) : null;
        var file = data.Table( "BinaryFiles" )[BlockHelpers.AsGuid( sent?["guid"] )?.ToString() ?? string.Empty];

        if ( file == null )
        {
            return string.Empty;
        }

        file["IsTemporary"] = false;

        return new JsonObject { ["value"] = file["Guid"]?.DeepClone(), ["text"] = file["FileName"]?.DeepClone() }.ToJsonString();
    }

    /// <summary>
    /// Formats an attribute value as its field type shows it: Yes/No for a boolean, the text of a
    /// single-select option ("value^text,..."), the file name of a file, otherwise the value itself.
    /// </summary>
    /// <param name="attribute">The attribute.</param>
    /// <param name="value">The raw value.</param>
    /// <returns>The formatted value.</returns>
    private static string Format( JsonObject attribute, string value )
    {
        var fieldType = BlockHelpers.AsGuid( attribute["FieldTypeGuid"] );

        if ( fieldType == Guid.Parse( "1EDAFDED-DFE6-4334-B019-6EECBA89E05A" ) )
        {
            return bool.TryParse( value, out var flag ) ? ( flag ? "Yes" : "No" ) : string.Empty;
        }

        if ( fieldType == Guid.Parse( "7525C4CB-EE6B-41D4-9B64-A08048D5A5C0" ) )
        {
            var options = ( BlockHelpers.Text( attribute["ConfigurationValues"]?["values"] ) ?? string.Empty ).Split( ',', StringSplitOptions.RemoveEmptyEntries );

            return options.Select( o => o.Split( '^' ) ).Where( o => o[0].Trim() == value ).Select( o => o[^1].Trim() ).FirstOrDefault() ?? string.Empty;
        }

        if ( FileFieldTypes.Contains( fieldType ?? Guid.Empty ) && value.Length > 0 )
        {
            return BlockHelpers.Text( JsonNode.Parse( value )["text"] );
        }

        return value;
    }

    /// <summary>
    /// Changes the profile's person (page parameter <c>PersonGuid</c>, or the signed-in person) when the
    /// signed-in person may edit them.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="update">The change, given the person and the request body.</param>
    /// <returns>The result.</returns>
    private static IResult UpdateProfilePerson( BlockActionContext context, Action<JsonObject, JsonObject> update )
    {
        var person = ProfilePerson( context );

        if ( person == null || !CanEdit( context, person ) )
        {
            return BlockActions.Error( 403, "You may not edit this person." );
        }

        update( person, context.Body );

        return Results.Ok();
    }

    /// <summary>
    /// Copies the values a <c>MobilePerson</c> profile carries to a person; null values are left as they were.
    /// </summary>
    /// <param name="person">The person.</param>
    /// <param name="profile">The profile.</param>
    private static void UpdateFromProfile( JsonObject person, JsonObject profile )
    {
        foreach ( var key in new[] { "FirstName", "LastName", "CampusGuid", "Email", "MobilePhone", "HomeAddress" } )
        {
            if ( profile[key] != null )
            {
                person[key] = profile[key].DeepClone();
            }
        }

        person["BirthDate"] = BlockHelpers.Date( profile["BirthDate"] ) ?? person["BirthDate"]?.DeepClone();
        person["Gender"] = BlockHelpers.EnumName( profile["Gender"], Genders );
    }

    /// <summary>
    /// Gets the person the profile shows: page parameter <c>PersonGuid</c>, else the signed-in person.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The person, or null.</returns>
    private static JsonObject ProfilePerson( BlockActionContext context )
    {
        return context.PageParameters.TryGetValue( "PersonGuid", out var personGuid ) ? context.Data.FindPerson( "PersonGuid", personGuid ) : context.Person;
    }

    /// <summary>
    /// Tells whether the signed-in person may edit a person: themselves, or anyone when an administrator.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>True when they may.</returns>
    private static bool CanEdit( BlockActionContext context, JsonObject person )
    {
        var administrators = BlockHelpers.AsGuid( context.Data.Settings["AdministratorGroupGuid"] );

        return context.Person != null && ( context.Person == person || context.Person["SecurityGroupGuids"] is JsonArray groups && groups.Any( g => BlockHelpers.AsGuid( g ) == administrators ) );
    }

    /// <summary>
    /// Tells whether the signed-in person follows a person.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <param name="person">The person.</param>
    /// <returns>True when they do.</returns>
    private static bool IsFollowed( BlockActionContext context, JsonObject person )
    {
        return context.Person?["Following"] is JsonArray following && following.Any( g => ( string ) g == ( string ) person["PersonGuid"] );
    }

    /// <summary>
    /// Gets the phone number types of the block (<c>Settings.PhoneTypes</c>: <c>{ Guid, Value, Key, IsSmsEnabled }</c>,
    /// the key naming the person's value, e.g. MobilePhone; IsSmsEnabled the default).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The phone number types.</returns>
    private static IEnumerable<JsonObject> PhoneTypes( BlockActionContext context )
    {
        return ( BlockHelpers.Settings( context )["PhoneTypes"] as JsonArray ?? new JsonArray() ).Select( t => t.AsObject() );
    }
}
