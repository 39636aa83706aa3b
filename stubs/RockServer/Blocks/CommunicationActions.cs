// Stands in for the server side of CommunicationEntry (B0182DA2-82F7-4798-A48E-88EBE61F2109), CommunicationListSubscribe
// (D0C51784-71ED-46F3-86AB-972148B78BE8) and NotificationMessageList (2e4292b9-cd68-41e9-86bd-356accd54f36), over the
// entity sets, communication lists and notification messages of Data/connection.json. Nothing is sent outside:
// a communication is stored in the data's "Communications".
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions that send a communication to the people of an entity set, subscribe to communication
/// lists and read the in-app notification messages. Each needs a signed-in person.
/// </summary>
public static class CommunicationActions
{
    private const string EntryBlockType = "B0182DA2-82F7-4798-A48E-88EBE61F2109";

    private const string ListSubscribeBlockType = "D0C51784-71ED-46F3-86AB-972148B78BE8";

    private const string NotificationListBlockType = "2e4292b9-cd68-41e9-86bd-356accd54f36";

    private static readonly string[] CommunicationTypes = { "RecipientPreference", "Email", "SMS", "PushNotification" };

    /// <summary>
    /// Answers the people of the entity set <c>EntitySetGuid</c> (<c>List&lt;CommunicationRecipientResponseBag&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( EntryBlockType, "GetRecipients" )]
    public static IResult GetRecipients( BlockActionContext context )
    {
        return WithEntitySet( context, set => BlockActions.Json( new JsonArray( Recipients( context, set ).Select( r => new JsonObject
        {
            ["EntitySetItemGuid"] = r.Item["Guid"]?.DeepClone(),
            ["PersonGuid"] = r.Person["PersonGuid"]?.DeepClone(),
            ["NickName"] = r.Person["NickName"]?.DeepClone() ?? r.Person["FirstName"]?.DeepClone(),
            ["LastName"] = r.Person["LastName"]?.DeepClone(),
            ["PhotoUrl"] = r.Person["PhotoUrl"]?.DeepClone(),
            ["Email"] = r.Person["Email"]?.DeepClone(),
            ["SmsNumber"] = r.Person["MobilePhone"]?.DeepClone()
        } ).ToArray() ) ) );
    }

    /// <summary>
    /// Answers the SMS numbers the signed-in person may send from (<c>List&lt;PhoneNumberBag { Guid, PhoneNumber, Description }&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( EntryBlockType, "GetPhoneNumbers" )]
    public static IResult GetPhoneNumbers( BlockActionContext context )
    {
        return context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Json( new JsonArray( SmsNumbers.Authorized( context ).Select( n => new JsonObject
        {
            ["Guid"] = n["Guid"]?.DeepClone(),
            ["PhoneNumber"] = n["PhoneNumber"]?.DeepClone(),
            ["Description"] = n["Description"]?.DeepClone()
        } ).ToArray() ) );
    }

    /// <summary>
    /// Removes the item <c>EntitySetItemGuid</c> from the entity set <c>EntitySetGuid</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( EntryBlockType, "DeleteRecipientFromEntitySet" )]
    public static IResult DeleteRecipientFromEntitySet( BlockActionContext context )
    {
        return WithEntitySet( context, set =>
        {
            var items = set["Items"].AsArray();
            var item = items.FirstOrDefault( i => BlockHelpers.AsGuid( i["Guid"] ) == BlockHelpers.AsGuid( context.Body["EntitySetItemGuid"] ) );

            return items.Remove( item ) ? Results.Ok() : BlockActions.Error( 404, "The recipient was not found." );
        } );
    }

    /// <summary>
    /// Stores the email or SMS of <c>SendCommunicationBag</c> (<c>SendCommunicationRequestBag</c>) for the people
    /// of its entity set who can receive it (and the additional email addresses), within the block's limits;
    /// answers the result as a string.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( EntryBlockType, "SendCommunication" )]
    public static IResult SendCommunication( BlockActionContext context )
    {
        var bag = context.Body["SendCommunicationBag"] as JsonObject ?? new JsonObject();
        var config = context.Block["ConfigurationValues"] as JsonObject ?? new JsonObject();
        var type = BlockHelpers.EnumName( bag["CommunicationType"], CommunicationTypes );
        var isEmail = type == "Email";
        var message = BlockHelpers.Text( bag["Message"] ) ?? string.Empty;
        var fromNumber = SmsNumbers.Authorized( context ).FirstOrDefault( n => BlockHelpers.AsGuid( n["Guid"] ) == BlockHelpers.AsGuid( bag["FromNumberGuid"] ) );
        var limit = BlockHelpers.Number( config["SmsCharacterLimit"] );
        var additional = ( bag["AdditionalEmailRecipients"] as JsonArray ?? new JsonArray() ).Select( BlockHelpers.Text ).Where( e => !string.IsNullOrWhiteSpace( e ) ).ToList();

        context.Body["EntitySetGuid"] = bag["EntitySetGuid"]?.DeepClone();

        return WithEntitySet( context, set =>
        {
            var recipients = Recipients( context, set )
                .Select( r => (r.Person, Address: BlockHelpers.Text( r.Person[isEmail ? "Email" : "MobilePhone"] )) )
                .Where( r => !string.IsNullOrWhiteSpace( r.Address ) ).ToList();
            var count = recipients.Count + ( isEmail ? additional.Count : 0 );
            var error = !( isEmail ? BlockHelpers.Flag( config["EnableEmail"] ) : type == "SMS" && BlockHelpers.Flag( config["EnableSms"] ) ) ? $"{type} communications are not enabled."
                : message.Trim().Length == 0 ? "A message is required."
                : isEmail && string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["Subject"] ) ) ? "A subject is required."
                : isEmail && string.IsNullOrWhiteSpace( BlockHelpers.Text( bag["FromEmail"] ) ) ? "A from address is required."
                : !isEmail && fromNumber == null ? "You may not send from this phone number."
                : !isEmail && limit > 0 && message.Length > limit ? $"The message is longer than {limit} characters."
                : additional.Count > 0 && ( !isEmail || !BlockHelpers.Flag( config["AreAdditionalEmailRecipientsAllowed"] ) ) ? "Additional recipients are not allowed."
                : additional.FirstOrDefault( e => !e.Contains( '@' ) ) is string bad ? $"{bad} is not an email address."
                : count == 0 ? "None of the recipients can receive this communication."
                : bag["MaxRecipients"] is JsonNode max && count > BlockHelpers.Number( max ) ? $"This communication may go to at most {max} recipients."
                : null;

            if ( error != null )
            {
                return BlockActions.Error( 400, error );
            }

            context.Data.Table( "Communications" )[Guid.NewGuid().ToString()] = new JsonObject
            {
                ["SenderPersonGuid"] = context.Person["PersonGuid"]?.DeepClone(),
                ["CommunicationType"] = type,
                ["FromName"] = bag["FromName"]?.DeepClone(),
                ["FromEmail"] = isEmail ? bag["FromEmail"]?.DeepClone() : null,
                ["FromNumber"] = fromNumber?["PhoneNumber"]?.DeepClone(),
                ["ReplyTo"] = bag["ReplyTo"]?.DeepClone(),
                ["Subject"] = isEmail ? bag["Subject"]?.DeepClone() : null,
                ["Message"] = message,
                ["Attachments"] = new JsonArray( new[] { bag["FileAttachmentGuid"], bag["ImageAttachmentGuid"] }.Where( g => g != null ).Select( g => g.DeepClone() ).ToArray() ),
                ["IsBulk"] = BlockHelpers.Flag( bag["IsBulk"] ),
                ["Recipients"] = new JsonArray( recipients.Select( r => ( JsonNode ) new JsonObject { ["PersonGuid"] = r.Person["PersonGuid"]?.DeepClone(), ["Address"] = r.Address } )
                    .Concat( isEmail ? additional.Select( a => new JsonObject { ["Address"] = a } ) : Enumerable.Empty<JsonNode>() ).ToArray() ),
                ["SentDateTime"] = DateTimeOffset.UtcNow.ToString( "o" )
            };

            var skipped = Recipients( context, set ).Count() - recipients.Count;

            return BlockActions.Json( $"Your {( isEmail ? "email" : "text message" )} has been sent to {count} recipient{( count == 1 ? "" : "s" )}."
                + ( skipped > 0 ? $" {skipped} had no {( isEmail ? "email address" : "mobile number" )}." : string.Empty ) );
        } );
    }

    /// <summary>
    /// Answers the communication lists with the signed-in person's subscription (<c>IEnumerable&lt;SubscriptionViewModel&gt;</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ListSubscribeBlockType, "GetSubscriptionsData" )]
    public static IResult GetSubscriptionsData( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        return BlockActions.Json( new JsonArray( context.Data.List( "CommunicationLists" ).Select( list =>
        {
            var member = list["Members"]?[( string ) context.Person["PersonGuid"]];

            return new JsonObject
            {
                ["CommunicationListGuid"] = list["Guid"]?.DeepClone(),
                ["DisplayName"] = list["Name"]?.DeepClone(),
                ["CommunicationListDescription"] = list["Description"]?.DeepClone(),
                ["CommunicationPreference"] = member?["CommunicationPreference"]?.DeepClone() ?? "Email",
                ["IsSubscribed"] = BlockHelpers.Flag( member?["IsSubscribed"] )
            };
        } ).ToArray() ) );
    }

    /// <summary>
    /// Subscribes the signed-in person to the list <c>CommunicationListGuid</c>, or unsubscribes them (<c>Subscribed</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ListSubscribeBlockType, "UpdateSubscription" )]
    public static IResult UpdateSubscription( BlockActionContext context )
    {
        return WithMembership( context, member =>
        {
            member["IsSubscribed"] = BlockHelpers.Flag( context.Body["Subscribed"] );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Sets how the signed-in person gets the list <c>CommunicationListGuid</c> (<c>CommunicationType</c>:
    /// Email, SMS or PushNotification), when they have the address it needs.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( ListSubscribeBlockType, "UpdateCommunicationPreference" )]
    public static IResult UpdateCommunicationPreference( BlockActionContext context )
    {
        var type = BlockHelpers.EnumName( context.Body["CommunicationType"], CommunicationTypes );

        return WithMembership( context, member =>
        {
            var error = type == "RecipientPreference" ? "Choose email, SMS or push notification."
                : type == "Email" && string.IsNullOrWhiteSpace( BlockHelpers.Text( context.Person["Email"] ) ) ? "You have no email address."
                : type == "SMS" && string.IsNullOrWhiteSpace( BlockHelpers.Text( context.Person["MobilePhone"] ) ) ? "You have no mobile phone number."
                : null;

            if ( error != null )
            {
                return BlockActions.Error( 400, error );
            }

            member["CommunicationPreference"] = type;

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Answers the signed-in person's notification messages, newest first, and the message types
    /// (<c>NotificationMessageListInitializationBox { Messages, ComponentTypes }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( NotificationListBlockType, "GetInitialData" )]
    public static IResult GetInitialData( BlockActionContext context )
    {
        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        return BlockActions.Json( new JsonObject
        {
            ["Messages"] = new JsonArray( Messages( context.Data, context.Person ).OrderByDescending( m => ( string ) m["DateTime"] ).Select( m => new JsonObject
            {
                ["IdKey"] = m["IdKey"]?.DeepClone(),
                ["ComponentIdKey"] = m["ComponentIdKey"]?.DeepClone(),
                ["Title"] = m["Title"]?.DeepClone(),
                ["Description"] = m["Description"]?.DeepClone(),
                ["DateTime"] = m["DateTime"]?.DeepClone(),
                ["IsRead"] = BlockHelpers.Flag( m["IsRead"] )
            } ).ToArray() ),
            ["ComponentTypes"] = new JsonArray( context.Data.List( "NotificationMessageTypes" )
                .Select( t => ( JsonNode ) new JsonObject { ["Value"] = t["IdKey"]?.DeepClone(), ["Text"] = t["Name"]?.DeepClone() } ).ToArray() )
        } );
    }

    /// <summary>
    /// Marks the message <c>Request.IdKey</c> read or unread (<c>Request.IsRead</c>); answers
    /// <c>MarkMessageAsReadResponseBag { IsDeleted }</c> (a message deleted when read is removed).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( NotificationListBlockType, "MarkMessageAsRead" )]
    public static IResult MarkMessageAsRead( BlockActionContext context )
    {
        return WithMessage( context, ( message, deleted ) => new JsonObject { ["IsDeleted"] = deleted } );
    }

    /// <summary>
    /// Marks the messages <c>Request.IdKeys</c> read or unread; answers <c>MarkMessagesAsReadResponseBag { IsDeleted (by id key) }</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( NotificationListBlockType, "MarkMessagesAsRead" )]
    public static IResult MarkMessagesAsRead( BlockActionContext context )
    {
        var request = context.Body["Request"] as JsonObject ?? new JsonObject();

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var deleted = new JsonObject();

        foreach ( var idKey in ( request["IdKeys"] as JsonArray ?? new JsonArray() ).Select( BlockHelpers.Text ).Distinct() )
        {
            var message = Messages( context.Data, context.Person ).FirstOrDefault( m => ( string ) m["IdKey"] == idKey );

            if ( message != null )
            {
                deleted[idKey] = MarkRead( message, BlockHelpers.Flag( request["IsRead"] ) );
            }
        }

        return BlockActions.Json( new JsonObject { ["IsDeleted"] = deleted } );
    }

    /// <summary>
    /// Marks the message <c>Request.IdKey</c> read and answers what opening it does
    /// (<c>GetMessageActionResponseBag { IsDeleted, Action { Type, Message, Url } }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( NotificationListBlockType, "GetMessageAction" )]
    public static IResult GetMessageAction( BlockActionContext context )
    {
        return WithMessage( context, ( message, deleted ) => new JsonObject { ["IsDeleted"] = deleted, ["Action"] = message["Action"]?.DeepClone() } );
    }

    /// <summary>
    /// Gets the notification messages of a person.
    /// </summary>
    /// <param name="data">The data.</param>
    /// <param name="person">The person.</param>
    /// <returns>The messages.</returns>
    internal static IEnumerable<JsonObject> Messages( RockData data, JsonObject person )
    {
        return data.List( "NotificationMessages" ).Where( m => ( string ) m["PersonGuid"] == ( string ) person["PersonGuid"] );
    }

    /// <summary>
    /// Marks a message read or unread; removes a message that is deleted when read.
    /// </summary>
    /// <returns>True when the message was removed.</returns>
    private static bool MarkRead( JsonObject message, bool isRead )
    {
        message["IsRead"] = isRead;

        return isRead && BlockHelpers.Flag( message["DeleteWhenRead"] ) && message.Parent.AsArray().Remove( message );
    }

    /// <summary>
    /// Marks the message <c>Request.IdKey</c> of the signed-in person as <c>Request.IsRead</c> says and answers from it.
    /// </summary>
    private static IResult WithMessage( BlockActionContext context, Func<JsonObject, bool, JsonObject> answer )
    {
        var request = context.Body["Request"] as JsonObject ?? new JsonObject();

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        var message = Messages( context.Data, context.Person ).FirstOrDefault( m => ( string ) m["IdKey"] == BlockHelpers.Text( request["IdKey"] ) );

        return message == null ? BlockActions.Error( 404, "The message was not found." ) : BlockActions.Json( answer( message, MarkRead( message, BlockHelpers.Flag( request["IsRead"] ) ) ) );
    }

    /// <summary>
    /// Runs an action on the signed-in person's membership of the list <c>CommunicationListGuid</c> (added when missing).
    /// </summary>
    private static IResult WithMembership( BlockActionContext context, Func<JsonObject, IResult> action )
    {
        var list = context.Data.List( "CommunicationLists" ).FirstOrDefault( l => BlockHelpers.AsGuid( l["Guid"] ) == BlockHelpers.AsGuid( context.Body["CommunicationListGuid"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        if ( list == null )
        {
            return BlockActions.Error( 404, "The communication list was not found." );
        }

        var members = ( list["Members"] ??= new JsonObject() ).AsObject();
        var key = ( string ) context.Person["PersonGuid"];

        members[key] ??= new JsonObject { ["IsSubscribed"] = false, ["CommunicationPreference"] = "Email" };

        return action( members[key].AsObject() );
    }

    /// <summary>
    /// Runs an action on the entity set <c>EntitySetGuid</c> for a signed-in person.
    /// </summary>
    private static IResult WithEntitySet( BlockActionContext context, Func<JsonObject, IResult> action )
    {
        var set = context.Data.List( "EntitySets" ).FirstOrDefault( s => BlockHelpers.AsGuid( s["Guid"] ) == BlockHelpers.AsGuid( context.Body["EntitySetGuid"] ) );

        if ( context.Person == null )
        {
            return BlockHelpers.SignInRequired();
        }

        return set == null ? BlockActions.Error( 404, "The recipients were not found." ) : action( set );
    }

    /// <summary>
    /// Gets the items of an entity set with their people.
    /// </summary>
    private static IEnumerable<(JsonObject Item, JsonObject Person)> Recipients( BlockActionContext context, JsonObject set )
    {
        return ( set["Items"] ??= new JsonArray() ).AsArray().Select( i => (i.AsObject(), context.Data.FindPerson( "PersonGuid", BlockHelpers.Text( i["PersonGuid"] ) )) ).Where( r => r.Item2 != null );
    }
}
