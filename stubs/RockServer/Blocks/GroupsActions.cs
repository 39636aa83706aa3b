// Stands in for the server side of the group blocks: GroupFinder (BAC6671E-4D6F-4428-A6FA-69B8BEADF55C),
// GroupRegistration (8A42E4FA-9FE1-493C-B6D8-7A766D96E912), GroupMemberList (5A6D2ADB-03A7-4B55-8EAA-26A37116BFF1),
// GroupMemberEdit (514B533A-8970-4628-A4C8-35388CD869BC), GroupMembers (1F1E7598-8D51-4750-8D61-E5791A226FDB),
// GroupView (3F34AE03-9378-4363-A232-0318139C3BD3) and GroupMemberView (6B3C23EA-A1C2-46FA-9F04-5B0BD004ED8B).
using System.Text.Json.Nodes;

namespace RockServer.Blocks;

/// <summary>
/// The actions that find groups, register people in them, and list, show and change their members.
/// </summary>
public static class GroupsActions
{
    private const string FinderBlockType = "BAC6671E-4D6F-4428-A6FA-69B8BEADF55C";

    private const string RegistrationBlockType = "8A42E4FA-9FE1-493C-B6D8-7A766D96E912";

    private const string MemberListBlockType = "5A6D2ADB-03A7-4B55-8EAA-26A37116BFF1";

    private const string MemberEditBlockType = "514B533A-8970-4628-A4C8-35388CD869BC";

    private const string GroupMembersBlockType = "1F1E7598-8D51-4750-8D61-E5791A226FDB";

    private const string GroupViewBlockType = "3F34AE03-9378-4363-A232-0318139C3BD3";

    private const string MemberViewBlockType = "6B3C23EA-A1C2-46FA-9F04-5B0BD004ED8B";

    private static readonly string[] Statuses = { "Inactive", "Active", "Pending" };

    private static readonly string[] Genders = { "Unknown", "Male", "Female" };

    private static readonly string[] CommunicationTypes = { "RecipientPreference", "Email", "SMS", "PushNotification" };

    /// <summary>
    /// Answers the finder's start (<c>GetInitialDataResult</c>): the campuses as named locations, the person's last
    /// filter, and its results when the person searched before or the block shows no filters.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( FinderBlockType, "GetInitialData" )]
    public static IResult GetInitialData( BlockActionContext context )
    {
        var config = context.Block["ConfigurationValues"];
        var filter = context.Person == null ? null : context.Data.Table( "GroupFinderFilters" )[BlockHelpers.PersonKey( context )] as JsonObject;
        var hasFilters = new[] { "ShowCampusFilter", "ShowDayOfWeekFilter", "ShowTimePeriodFilter", "ShowLocationFilter" }.Any( k => BlockHelpers.Flag( config[k] ) )
            || config["Attributes"] is JsonArray { Count: > 0 };
        var showResults = !hasFilters || filter != null;
        var locations = context.Data.List( "Campuses" ).Select( c => ( JsonNode ) new JsonObject
        {
            ["Guid"] = c["Guid"]?.DeepClone(),
            ["Title"] = c["Name"]?.DeepClone(),
            ["Description"] = c["Street1"]?.DeepClone(),
            ["Location"] = new JsonObject { ["Latitude"] = c["Latitude"]?.DeepClone(), ["Longitude"] = c["Longitude"]?.DeepClone() }
        } );

        return BlockActions.Json( new JsonObject
        {
            ["ShowResults"] = showResults,
            ["NamedLocations"] = new JsonArray( locations.ToArray() ),
            ["Filter"] = filter?.DeepClone(),
            ["ResultContent"] = showResults ? FinderResults( context, filter ?? new JsonObject() ) : null
        } );
    }

    /// <summary>
    /// Answers the groups that match <c>filter</c> (<c>GroupFilter</c>) as XAML (<c>GetGroupsResult { Content }</c>),
    /// keeping the filter as the signed-in person's last one.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( FinderBlockType, "GetGroups" )]
    public static IResult GetGroups( BlockActionContext context )
    {
        var filter = context.Body["filter"] as JsonObject ?? new JsonObject();

        if ( context.Person != null )
        {
            context.Data.Table( "GroupFinderFilters" )[BlockHelpers.PersonKey( context )] = filter.DeepClone();
        }

        return BlockActions.Json( new JsonObject { ["Content"] = FinderResults( context, filter ) } );
    }

    /// <summary>
    /// Answers what the registration form shows (<c>GetRegistrationOptionsResult</c>): the signed-in person, their
    /// spouse, their other family members and the group's free places.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( RegistrationBlockType, "GetRegistrationOptions" )]
    public static IResult GetRegistrationOptions( BlockActionContext context )
    {
        var group = GroupsData.Group( context );

        if ( group == null )
        {
            return BlockActions.Error( 404, "The group was not found." );
        }

        var person = context.Person;
        var spouse = person == null ? null : GroupsData.Person( context.Data, person["SpouseGuid"] );
        IEnumerable<JsonObject> family = person == null ? new List<JsonObject>() : GroupsData.Family( context.Data, person ).Skip( 1 ).Where( p => p != spouse );

        return BlockActions.Json( new JsonObject
        {
            ["Person"] = Detail( person ),
            ["Spouse"] = Detail( spouse ),
            ["FamilyMembers"] = new JsonArray( family.Select( p => ( JsonNode ) new JsonObject { ["Guid"] = p["PersonGuid"]?.DeepClone(), ["FullName"] = GroupsData.FullName( p ) } ).ToArray() ),
            ["AvailableSpots"] = GroupsData.AvailableSpots( group )
        } );
    }

    /// <summary>
    /// Adds <c>person</c> (and <c>spouse</c> and the chosen <c>familyMembers</c>) to the group, finding or creating
    /// the people; answers <c>RegisterResult { Content }</c> from <c>Settings.ResultTemplate</c>.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( RegistrationBlockType, "Register" )]
    public static IResult Register( BlockActionContext context )
    {
        var group = GroupsData.Group( context );
        var config = context.Block["ConfigurationValues"];
        var detail = context.Body["person"] as JsonObject ?? new JsonObject();
        var spouseDetail = context.Body["spouse"] as JsonObject;

        if ( group == null )
        {
            return BlockActions.Error( 404, "The group was not found." );
        }

        var error = Missing( detail, "First Name", "FirstName", true ) ?? Missing( detail, "Last Name", "LastName", true )
            ?? Missing( detail, "Email", "Email", BlockHelpers.EnumName( config["EmailAddressVisibility"], "Hidden", "Optional", "Required" ) == "Required" )
            ?? Missing( detail, "Mobile Phone", "MobilePhone", BlockHelpers.EnumName( config["MobilePhoneVisibility"], "Hidden", "Optional", "Required" ) == "Required" )
            ?? ( spouseDetail == null ? null : Missing( spouseDetail, "Spouse's First Name", "FirstName", true ) ?? Missing( spouseDetail, "Spouse's Last Name", "LastName", true ) );

        if ( error != null )
        {
            return BlockActions.Error( 400, error );
        }

        var registrant = FindOrCreate( context, detail, context.Person );
        var people = new List<JsonObject> { registrant };

        if ( spouseDetail != null )
        {
            var spouse = FindOrCreate( context, spouseDetail, GroupsData.Person( context.Data, registrant["SpouseGuid"] ) );
            LinkSpouse( context.Data, registrant, spouse );
            people.Add( spouse );
        }

        var family = GroupsData.Family( context.Data, registrant );

        foreach ( var guid in context.Body["familyMembers"] as JsonArray ?? new JsonArray() )
        {
            var member = family.FirstOrDefault( p => GroupsData.Same( p["PersonGuid"], guid ) );

            if ( member == null )
            {
                return BlockActions.Error( 400, "Only members of your own family can be registered with you." );
            }

            people.Add( member );
        }

        var adding = people.Distinct().Where( p => GroupsData.ActiveMember( group, p["PersonGuid"] ) == null ).ToList();
        var spots = GroupsData.AvailableSpots( group );

        if ( spots != null && adding.Count > spots )
        {
            return BlockActions.Error( 400, $"There are only {spots} spots available, please reduce the number of people." );
        }

        foreach ( var person in adding )
        {
            var member = GroupsData.Members( group ).FirstOrDefault( m => GroupsData.Same( m["PersonGuid"], person["PersonGuid"] ) );

            if ( member == null )
            {
                member = new JsonObject
                {
                    ["Guid"] = Guid.NewGuid().ToString(),
                    ["PersonGuid"] = person["PersonGuid"]?.DeepClone(),
                    ["GroupRoleGuid"] = group["DefaultRoleGuid"]?.DeepClone(),
                    ["Note"] = string.Empty,
                    ["CommunicationPreference"] = "RecipientPreference",
                    ["AttributeValues"] = new JsonObject()
                };
                GroupsData.Array( group, "Members" ).Add( member );
            }

            member["GroupMemberStatus"] = BlockHelpers.Text( BlockHelpers.Settings( context )["GroupMemberStatus"] ) ?? "Active";
        }

        var fields = BlockHelpers.MergeFields( context );
        fields["Group"] = GroupFields( context, group );
        fields["Person"] = new JsonObject { ["FullName"] = GroupsData.FullName( registrant ) };
        fields["Count"] = people.Distinct().Count();

        return BlockActions.Json( new JsonObject
        {
            ["ResultPage"] = null,
            ["ResultPageQueryParameters"] = null,
            ["Content"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["ResultTemplate"] ), fields )
        } );
    }

    /// <summary>
    /// Answers the group's members that pass <c>filterBag</c> (<c>FilterBag</c>) with the filter options (<c>GroupDetailBag</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberListBlockType, "GetGroupDetailsWithFilterOptions" )]
    public static IResult GetGroupDetailsWithFilterOptions( BlockActionContext context )
    {
        return MemberList( context, ( group, filter ) => new JsonObject
        {
            ["Title"] = group["Name"]?.DeepClone(),
            ["GroupRoleTypes"] = new JsonArray( GroupsData.ListItem( "Leader", "Leader" ), GroupsData.ListItem( "NonLeader", "Non-Leader" ) ),
            ["GroupRoles"] = new JsonArray( GroupsData.Array( group, "Roles" ).Select( r => ( JsonNode ) GroupsData.ListItem( r["Guid"], r["Name"] ) ).ToArray() ),
            ["Members"] = Members( context, group, filter ),
            ["TotalGroupMemberCount"] = GroupsData.Members( group ).Count(),
            ["ChildGroups"] = new JsonArray( context.Data.List( "Groups" ).Where( g => GroupsData.Same( g["ParentGroupGuid"], group["Guid"] ) )
                .Select( g => ( JsonNode ) GroupsData.ListItem( g["Guid"], g["Name"] ) ).ToArray() )
        } );
    }

    /// <summary>
    /// Answers the group's active members for servers before filters (<c>GroupDetails { Title, Members }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberListBlockType, "GetGroupDetails" )]
    public static IResult GetGroupDetails( BlockActionContext context )
    {
        return MemberList( context, ( group, filter ) => new JsonObject { ["Title"] = group["Name"]?.DeepClone(), ["Members"] = Members( context, group, filter ) } );
    }

    /// <summary>
    /// Answers the member <c>groupMemberGuid</c> for editing (<c>GetMemberDataResult</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberEditBlockType, "GetMemberData" )]
    public static IResult GetMemberData( BlockActionContext context )
    {
        return EditMember( context, ( group, member ) =>
        {
            var fields = BlockHelpers.MergeFields( context );
            fields["Member"] = MemberFields( context, group, member );
            fields["Group"] = GroupFields( context, group );
            var attributes = GroupsData.Array( group, "MemberAttributes" ).Select( a =>
            {
                var field = a.DeepClone().AsObject();
                field["Value"] = member["AttributeValues"]?[( string ) a["Key"]]?.DeepClone();

                return ( JsonNode ) field;
            } );

            return BlockActions.Json( new JsonObject
            {
                ["HeaderContent"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["HeaderTemplate"] ), fields ),
                ["Roles"] = new JsonArray( GroupsData.Array( group, "Roles" ).Select( r => ( JsonNode ) GroupsData.ListItem( r["Guid"], r["Name"] ) ).ToArray() ),
                ["Fields"] = new JsonArray( attributes.ToArray() ),
                ["CanDelete"] = true,
                ["CanArchive"] = false,
                ["Name"] = GroupsData.FullName( GroupsData.Person( context.Data, member["PersonGuid"] ) ),
                ["RoleGuid"] = member["GroupRoleGuid"]?.DeepClone() ?? Guid.Empty.ToString(),
                ["MemberStatus"] = BlockHelpers.EnumName( member["GroupMemberStatus"], Statuses ),
                ["Note"] = member["Note"]?.DeepClone(),
                ["CommunicationPreference"] = BlockHelpers.EnumName( member["CommunicationPreference"], CommunicationTypes ),
                ["HasMultipleRoles"] = GroupsData.Members( group ).Count( m => GroupsData.Same( m["PersonGuid"], member["PersonGuid"] ) ) > 1
            } );
        } );
    }

    /// <summary>
    /// Changes the member <c>groupMemberGuid</c> from <c>groupMemberData</c> (<c>MemberDataViewModel</c>): each value
    /// the block lets people change, checking the role, the group's capacity and the required attributes.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberEditBlockType, "SaveMember" )]
    public static IResult SaveMember( BlockActionContext context )
    {
        return EditMember( context, ( group, member ) =>
        {
            var config = context.Block["ConfigurationValues"];
            var data = context.Body["groupMemberData"] as JsonObject ?? new JsonObject();
            var values = data["FieldValues"] as JsonObject ?? new JsonObject();
            var role = BlockHelpers.Flag( config["AllowRoleChange"] ) && data["RoleGuid"] != null ? GroupsData.Role( group, data["RoleGuid"] ) : null;
            var status = BlockHelpers.Flag( config["AllowMemberStatusChange"] ) && data["MemberStatus"] != null ? BlockHelpers.EnumName( data["MemberStatus"], Statuses ) : null;
            var missing = GroupsData.Array( group, "MemberAttributes" )
                .FirstOrDefault( a => values.ContainsKey( ( string ) a["Key"] ) && BlockHelpers.Flag( a["IsRequired"] ) && string.IsNullOrWhiteSpace( BlockHelpers.Text( values[( string ) a["Key"]] ) ) );

            if ( BlockHelpers.Flag( config["AllowRoleChange"] ) && data["RoleGuid"] != null && role == null )
            {
                return BlockActions.Error( 400, "The role is not a role of this group." );
            }

            if ( status == "Active" && !GroupsData.IsActive( member ) && GroupsData.AvailableSpots( group ) == 0 )
            {
                return BlockActions.Error( 400, "The group is full." );
            }

            if ( missing != null )
            {
                return BlockActions.Error( 400, $"{missing["Title"]} is required." );
            }

            member["GroupRoleGuid"] = role?["Guid"]?.DeepClone() ?? member["GroupRoleGuid"]?.DeepClone();
            member["GroupMemberStatus"] = status ?? BlockHelpers.EnumName( member["GroupMemberStatus"], Statuses );

            if ( BlockHelpers.Flag( config["AllowNoteEdit"] ) && data["Note"] != null )
            {
                member["Note"] = data["Note"].DeepClone();
            }

            if ( BlockHelpers.Flag( config["AllowCommunicationPreferenceChange"] ) )
            {
                foreach ( var same in GroupsData.Members( group ).Where( m => GroupsData.Same( m["PersonGuid"], member["PersonGuid"] ) ) )
                {
                    same["CommunicationPreference"] = BlockHelpers.EnumName( data["CommunicationPreference"], CommunicationTypes );
                }
            }

            if ( member["AttributeValues"] is not JsonObject attributeValues )
            {
                member["AttributeValues"] = attributeValues = new JsonObject();
            }

            foreach ( var attribute in GroupsData.Array( group, "MemberAttributes" ).Where( a => values.ContainsKey( ( string ) a["Key"] ) ) )
            {
                attributeValues[( string ) attribute["Key"]] = BlockHelpers.Text( values[( string ) attribute["Key"]] ) ?? string.Empty;
            }

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Removes the member <c>groupMemberGuid</c> from its group.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberEditBlockType, "RemoveMember" )]
    public static IResult RemoveMember( BlockActionContext context )
    {
        return EditMember( context, ( group, member ) =>
        {
            GroupsData.Array( group, "Members" ).Remove( member );

            return Results.Ok();
        } );
    }

    /// <summary>
    /// Answers the family members of the page's person (<c>PersonGuid</c>) or of the signed-in person, shown by the
    /// block's <c>Settings.Template</c> / <c>ItemTemplate</c> (<c>ResponseBag { MembersTemplate }</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( GroupMembersBlockType, "GetMembersData" )]
    public static IResult GetMembersData( BlockActionContext context )
    {
        var person = context.PageParameters.TryGetValue( "PersonGuid", out var personGuid ) ? context.Data.FindPerson( "PersonGuid", personGuid ) : context.Person;

        if ( context.Person == null || person == null )
        {
            return context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Error( 404, "The person was not found." );
        }

        var family = GroupsData.FamilyOf( context.Data, person );
        var fields = BlockHelpers.MergeFields( context );
        fields["Person"] = new JsonObject { ["FullName"] = GroupsData.FullName( person ), ["FamilyName"] = family?["Name"]?.DeepClone() };
        var members = GroupsData.Family( context.Data, person ).Skip( 1 ).Select( p => new JsonObject
        {
            ["PersonGuid"] = p["PersonGuid"]?.DeepClone(),
            ["FullName"] = GroupsData.FullName( p ),
            ["Age"] = BlockHelpers.Age( p["BirthDate"] ),
            ["Role"] = GroupsData.Array( family, "Members" ).FirstOrDefault( m => GroupsData.Same( m["PersonGuid"], p["PersonGuid"] ) )?["Role"]?.DeepClone(),
            ["PhotoUrl"] = p["PhotoUrl"]?.DeepClone()
        } );

        return BlockActions.Json( new JsonObject { ["MembersTemplate"] = GroupsData.MergeList( BlockHelpers.Settings( context ), fields, "Member", members ) } );
    }

    /// <summary>
    /// Answers the group (page parameter <c>GroupGuid</c>) shown by <c>Settings.Template</c> (<c>CallbackResponse</c>).
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( GroupViewBlockType, "GetInitialContent" )]
    public static IResult GetGroupContent( BlockActionContext context )
    {
        var group = GroupsData.Group( context );

        if ( group == null )
        {
            return BlockActions.Json( new JsonObject { ["Error"] = "The group was not found." } );
        }

        var fields = BlockHelpers.MergeFields( context );
        fields["Group"] = GroupFields( context, group );

        return BlockActions.Json( new JsonObject { ["Content"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["Template"] ), fields ) } );
    }

    /// <summary>
    /// Answers the member (page parameter <c>GroupMemberGuid</c>) shown by <c>Settings.Template</c> (<c>CallbackResponse</c>)
    /// to those who may see the group's members.
    /// </summary>
    /// <param name="context">The block action context.</param>
    /// <returns>The result.</returns>
    [BlockAction( MemberViewBlockType, "GetInitialContent" )]
    public static IResult GetMemberContent( BlockActionContext context )
    {
        var (group, member) = GroupsData.FindMember( context.Data, context.PageParameters.GetValueOrDefault( "GroupMemberGuid" ) );

        if ( member == null || !GroupsData.CanView( context, group ) )
        {
            return BlockActions.Json( new JsonObject { ["Error"] = member == null ? "The group member was not found." : "You may not view the members of this group." } );
        }

        var fields = BlockHelpers.MergeFields( context );
        fields["Group"] = GroupFields( context, group );
        fields["Member"] = MemberFields( context, group, member );

        return BlockActions.Json( new JsonObject { ["Content"] = BlockHelpers.Merge( BlockHelpers.Text( BlockHelpers.Settings( context )["Template"] ), fields ) } );
    }

    /// <summary>
    /// Merges the finder's results: the active groups of <c>Settings.GroupTypes</c> that match the filter (campus,
    /// day, time of day, attributes), nearest first when a location is given.
    /// </summary>
    private static string FinderResults( BlockActionContext context, JsonObject filter )
    {
        var settings = BlockHelpers.Settings( context );
        var types = settings["GroupTypes"] as JsonArray;
        var latitude = ( double? ) filter["Location"]?["Latitude"];
        var longitude = ( double? ) filter["Location"]?["Longitude"];
        var groups = context.Data.List( "Groups" )
            .Where( g => types == null || types.Any( t => BlockHelpers.Text( t ) == BlockHelpers.Text( g["GroupTypeName"] ) ) )
            .Where( g => g["IsActive"] == null || BlockHelpers.Flag( g["IsActive"] ) )
            .Where( g => Matches( context, g, filter ) )
            .Select( g =>
            {
                var fields = GroupFields( context, g );

                if ( latitude != null && longitude != null && g["Latitude"] != null )
                {
                    fields["Distance"] = Math.Round( Miles( latitude.Value, longitude.Value, ( double ) g["Latitude"], ( double ) g["Longitude"] ), 1 );
                    fields["DistanceText"] = $"{fields["Distance"]} miles away";
                }

                return fields;
            } )
            .OrderBy( g => ( double? ) g["Distance"] ?? double.MaxValue ).ThenBy( g => ( string ) g["Name"] );
        var mergeFields = BlockHelpers.MergeFields( context );
        mergeFields["DetailPage"] = settings["DetailPage"]?.DeepClone();

        return GroupsData.MergeList( settings, mergeFields, "Group", groups );
    }

    /// <summary>
    /// Tells whether a group passes the finder's filter.
    /// </summary>
    private static bool Matches( BlockActionContext context, JsonObject group, JsonObject filter )
    {
        var schedule = GroupsData.Schedule( context.Data, group["ScheduleGuid"] );

        if ( BlockHelpers.AsGuid( filter["CampusGuid"] ) != null && !GroupsData.Same( group["CampusGuid"], filter["CampusGuid"] ) )
        {
            return false;
        }

        if ( filter["DayOfWeek"] != null && BlockHelpers.Text( schedule?["DayOfWeek"] ) != BlockHelpers.EnumName( filter["DayOfWeek"], Enum.GetNames<DayOfWeek>() ) )
        {
            return false;
        }

        if ( filter["TimePeriodOfDay"] != null && Period( schedule ) != BlockHelpers.EnumName( filter["TimePeriodOfDay"], "Morning", "Afternoon", "Evening" ) )
        {
            return false;
        }

        foreach ( var (key, value) in filter["Attributes"] as JsonObject ?? new JsonObject() )
        {
            var wanted = ( value is JsonArray { Count: > 1 } values ? BlockHelpers.Text( values[1] ) : null ) ?? string.Empty;
            var choices = wanted.Split( new[] { ',', '|', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries );

            if ( choices.Length > 0 && !choices.Any( c => string.Equals( c, BlockHelpers.Text( group["Attributes"]?[key] ), StringComparison.OrdinalIgnoreCase ) ) )
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the time of day a schedule starts in: Morning before noon, Afternoon before 5 PM, else Evening.
    /// </summary>
    private static string Period( JsonObject schedule )
    {
        var hour = schedule == null ? -1 : TimeSpan.Parse( ( string ) schedule["Time"] ).Hours;

        return hour < 0 ? null : hour < 12 ? "Morning" : hour < 17 ? "Afternoon" : "Evening";
    }

    /// <summary>
    /// Gets the distance in miles between two points.
    /// </summary>
    private static double Miles( double lat1, double lon1, double lat2, double lon2 )
    {
        double Radians( double degrees ) => degrees * Math.PI / 180;
        var a = Math.Pow( Math.Sin( Radians( lat2 - lat1 ) / 2 ), 2 ) + Math.Cos( Radians( lat1 ) ) * Math.Cos( Radians( lat2 ) ) * Math.Pow( Math.Sin( Radians( lon2 - lon1 ) / 2 ), 2 );

        return 3958.8 * 2 * Math.Atan2( Math.Sqrt( a ), Math.Sqrt( 1 - a ) );
    }

    /// <summary>
    /// Gets the merge fields of a group.
    /// </summary>
    private static JsonObject GroupFields( BlockActionContext context, JsonObject group )
    {
        var campus = context.Data.List( "Campuses" ).FirstOrDefault( c => GroupsData.Same( c["Guid"], group["CampusGuid"] ) );
        var leaders = GroupsData.Members( group ).Where( m => GroupsData.IsActive( m ) && GroupsData.IsLeader( group, m ) )
            .Select( m => GroupsData.FullName( GroupsData.Person( context.Data, m["PersonGuid"] ) ) );

        return new JsonObject
        {
            ["Guid"] = group["Guid"]?.DeepClone(),
            ["Name"] = group["Name"]?.DeepClone(),
            ["Description"] = group["Description"]?.DeepClone(),
            ["GroupTypeName"] = group["GroupTypeName"]?.DeepClone(),
            ["Campus"] = campus?["Name"]?.DeepClone(),
            ["Schedule"] = GroupsData.Schedule( context.Data, group["ScheduleGuid"] )?["Name"]?.DeepClone(),
            ["Leaders"] = string.Join( ", ", leaders ),
            ["MemberCount"] = GroupsData.Members( group ).Count( GroupsData.IsActive ),
            ["AvailableSpots"] = GroupsData.AvailableSpots( group )?.ToString() ?? "unlimited"
        };
    }

    /// <summary>
    /// Gets the merge fields of a member (as the member list's template reads them).
    /// </summary>
    private static JsonObject MemberFields( BlockActionContext context, JsonObject group, JsonObject member )
    {
        var person = GroupsData.Person( context.Data, member["PersonGuid"] ) ?? new JsonObject();

        return new JsonObject
        {
            ["Guid"] = member["Guid"]?.DeepClone(),
            ["PersonGuid"] = member["PersonGuid"]?.DeepClone(),
            ["FirstName"] = person["FirstName"]?.DeepClone(),
            ["NickName"] = person["NickName"]?.DeepClone(),
            ["LastName"] = person["LastName"]?.DeepClone(),
            ["FullName"] = GroupsData.FullName( person ),
            ["PhotoUrl"] = person["PhotoUrl"]?.DeepClone(),
            ["Gender"] = BlockHelpers.EnumName( person["Gender"], Genders ),
            ["Email"] = person["Email"]?.DeepClone(),
            ["MobilePhone"] = person["MobilePhone"]?.DeepClone(),
            ["Role"] = GroupsData.Role( group, member["GroupRoleGuid"] )?["Name"]?.DeepClone() ?? "Member",
            ["RoleGuid"] = member["GroupRoleGuid"]?.DeepClone(),
            ["IsLeader"] = GroupsData.IsLeader( group, member ),
            ["Status"] = BlockHelpers.EnumName( member["GroupMemberStatus"], Statuses ),
            ["Note"] = member["Note"]?.DeepClone(),
            ["GroupName"] = group["Name"]?.DeepClone()
        };
    }

    /// <summary>
    /// Answers a member list of the request's group when the signed-in person may see its members.
    /// </summary>
    private static IResult MemberList( BlockActionContext context, Func<JsonObject, JsonObject, JsonObject> answer )
    {
        var group = GroupsData.Group( context );

        if ( group == null || !GroupsData.CanView( context, group ) )
        {
            return group == null ? BlockActions.Error( 404, "The group was not found." )
                : context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Error( 403, "You may not view the members of this group." );
        }

        return BlockActions.Json( answer( group, context.Body["filterBag"] as JsonObject ?? new JsonObject() ) );
    }

    /// <summary>
    /// Gets the members of a group that pass a <c>FilterBag</c>, leaders first, then by last name.
    /// </summary>
    private static JsonArray Members( BlockActionContext context, JsonObject group, JsonObject filter )
    {
        var roleTypes = ( filter["SelectedGroupTypeRoles"] as JsonArray ?? new JsonArray() ).Select( r => BlockHelpers.EnumName( r, "Leader", "NonLeader" ) ).ToList();
        var roles = filter["SelectedGroupRoles"] as JsonArray ?? new JsonArray();
        var genders = ( filter["SelectedGenders"] as JsonArray ?? new JsonArray() ).Select( g => BlockHelpers.EnumName( g, Genders ) ).ToList();
        var childGroups = ( filter["SelectedChildGroups"] as JsonArray ?? new JsonArray() ).Select( g => GroupsData.Group( context.Data, BlockHelpers.Text( g ) ) ).Where( g => g != null ).ToList();
        var members = GroupsData.Members( group ).Where( m =>
        {
            var person = GroupsData.Person( context.Data, m["PersonGuid"] ) ?? new JsonObject();

            return ( BlockHelpers.EnumName( m["GroupMemberStatus"], Statuses ) != "Inactive" || BlockHelpers.Flag( filter["IncludeInactive"] ) )
                && ( roleTypes.Count == 0 || roleTypes.Contains( GroupsData.IsLeader( group, m ) ? "Leader" : "NonLeader" ) )
                && ( roles.Count == 0 || roles.Any( r => GroupsData.Same( r, m["GroupRoleGuid"] ) ) )
                && ( genders.Count == 0 || genders.Contains( BlockHelpers.EnumName( person["Gender"], Genders ) ) )
                && ( childGroups.Count == 0 || childGroups.Any( g => GroupsData.ActiveMember( g, m["PersonGuid"] ) != null ) )
                && Attended( context, group, m, filter["SelectedAttendance"] as JsonObject );
        } );

        return new JsonArray( members.Select( m => MemberFields( context, group, m ) )
            .OrderByDescending( m => ( bool ) m["IsLeader"] ).ThenBy( m => ( string ) m["LastName"] ).ThenBy( m => ( string ) m["NickName"] ).ToArray<JsonNode>() );
    }

    /// <summary>
    /// Tells whether a member passes the attendance filter (<c>AttendanceFilterOptionBag { Range, FilterType }</c>)
    /// over the group's attendance of the last <c>Range</c> weeks.
    /// </summary>
    private static bool Attended( BlockActionContext context, JsonObject group, JsonObject member, JsonObject option )
    {
        var type = BlockHelpers.EnumName( option?["FilterType"], "None", "Attended", "Absent", "AttendanceAndNone" );
        var from = DateTime.Today.AddDays( -7 * BlockHelpers.Number( option?["Range"] ) );
        var marked = GroupsData.Attendances( context.Data, group )
            .Where( a => GroupsData.Same( a["PersonGuid"], member["PersonGuid"] ) && a["DidAttend"] != null && GroupsData.Date( a["StartDateTime"] ) is DateTime d && d >= from && d <= DateTime.Now )
            .ToList();
        var attended = marked.Any( a => BlockHelpers.Flag( a["DidAttend"] ) );

        return type switch
        {
            "Attended" => attended,
            "Absent" => !attended,
            "AttendanceAndNone" => attended || marked.Count == 0,
            _ => true
        };
    }

    /// <summary>
    /// Runs a change of the member <c>groupMemberGuid</c> (body or page parameter) when the signed-in person may change
    /// the group's members.
    /// </summary>
    private static IResult EditMember( BlockActionContext context, Func<JsonObject, JsonObject, IResult> change )
    {
        var (group, member) = GroupsData.FindMember( context.Data, BlockHelpers.Text( context.Body["groupMemberGuid"] ) ?? context.PageParameters.GetValueOrDefault( "GroupMemberGuid" ) );

        if ( member == null || !GroupsData.CanEdit( context, group ) )
        {
            return member == null ? BlockActions.Error( 404, "The group member was not found." )
                : context.Person == null ? BlockHelpers.SignInRequired() : BlockActions.Error( 403, "You may not edit the members of this group." );
        }

        return change( group, member );
    }

    /// <summary>
    /// Builds a <c>PersonDetail</c> of a person, or null.
    /// </summary>
    private static JsonObject Detail( JsonObject person )
    {
        return person == null ? null : new JsonObject
        {
            ["FirstName"] = GroupsData.CalledName( person ),
            ["LastName"] = person["LastName"]?.DeepClone(),
            ["Email"] = person["Email"]?.DeepClone(),
            ["MobilePhone"] = person["MobilePhone"]?.DeepClone(),
            ["IsMessagingEnabled"] = BlockHelpers.Flag( person["PhoneOptions"]?["Mobile"]?["IsSmsEnabled"] )
        };
    }

    /// <summary>
    /// Gets the message for a required value a <c>PersonDetail</c> lacks, or null.
    /// </summary>
    private static string Missing( JsonObject detail, string label, string key, bool required )
    {
        return required && string.IsNullOrWhiteSpace( BlockHelpers.Text( detail[key] ) ) ? $"{label} is required." : null;
    }

    /// <summary>
    /// Finds the person a <c>PersonDetail</c> names: the candidate when the names match, else a person with the same
    /// names and email, else a new person; then keeps the email, mobile phone and SMS choice sent.
    /// </summary>
    private static JsonObject FindOrCreate( BlockActionContext context, JsonObject detail, JsonObject candidate )
    {
        var first = BlockHelpers.Text( detail["FirstName"] ).Trim();
        var last = BlockHelpers.Text( detail["LastName"] ).Trim();
        var email = BlockHelpers.Text( detail["Email"] );
        bool Named( JsonObject p ) => ( Same( p["FirstName"], first ) || Same( p["NickName"], first ) ) && Same( p["LastName"], last );
        var person = candidate != null && Named( candidate ) ? candidate
            : context.Data.People.Select( p => p.AsObject() ).FirstOrDefault( p => Named( p ) && !string.IsNullOrWhiteSpace( email ) && Same( p["Email"], email ) )
            ?? context.Data.CreatePerson( new JsonObject { ["FirstName"] = first, ["NickName"] = first, ["LastName"] = last } );

        if ( !string.IsNullOrWhiteSpace( email ) )
        {
            person["Email"] = email.Trim();
        }

        if ( !string.IsNullOrWhiteSpace( BlockHelpers.Text( detail["MobilePhone"] ) ) )
        {
            person["MobilePhone"] = BlockHelpers.Text( detail["MobilePhone"] );
            person["PhoneOptions"] ??= new JsonObject();
            person["PhoneOptions"]["Mobile"] ??= new JsonObject();
            person["PhoneOptions"]["Mobile"]["IsSmsEnabled"] = BlockHelpers.Flag( detail["IsMessagingEnabled"] );
        }

        return person;
    }

    /// <summary>
    /// Makes two people each other's spouse, adding the spouse to the person's family when they have none.
    /// </summary>
    private static void LinkSpouse( RockData data, JsonObject person, JsonObject spouse )
    {
        person["SpouseGuid"] = spouse["PersonGuid"]?.DeepClone();
        spouse["SpouseGuid"] = person["PersonGuid"]?.DeepClone();

        if ( GroupsData.FamilyOf( data, person ) is JsonObject family && GroupsData.FamilyOf( data, spouse ) == null )
        {
            GroupsData.Array( family, "Members" ).Add( new JsonObject { ["PersonGuid"] = spouse["PersonGuid"]?.DeepClone(), ["Role"] = "Adult" } );
        }
    }

    /// <summary>
    /// Tells whether a value is the text, ignoring case.
    /// </summary>
    private static bool Same( JsonNode value, string text ) => string.Equals( BlockHelpers.Text( value ), text, StringComparison.OrdinalIgnoreCase );
}
