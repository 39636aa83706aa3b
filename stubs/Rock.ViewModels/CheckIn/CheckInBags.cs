// Stands in for the maker's Rock.ViewModels library (not served here): the check-in bags the
// app's check-in screens read and send, with the members they use.

using Rock.Enums.CheckIn;
using Rock.ViewModels.Utility;

namespace Rock.ViewModels.CheckIn
{
    /// <summary>
    /// An item that can be chosen during check-in (area, group, location, schedule, ability level).
    /// </summary>
    public class CheckInItemBag
    {
        /// <summary>
        /// The item's identifier key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The item's name.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// An ability level an attendee may check in with.
    /// </summary>
    public class AbilityLevelOpportunityBag : CheckInItemBag
    {
        /// <summary>
        /// Whether the level is shown but cannot be chosen.
        /// </summary>
        public bool IsDisabled { get; set; }
    }

    /// <summary>
    /// An area an attendee may check in to.
    /// </summary>
    public class AreaOpportunityBag : CheckInItemBag
    {
    }

    /// <summary>
    /// A group an attendee may check in to.
    /// </summary>
    public class GroupOpportunityBag : CheckInItemBag
    {
        /// <summary>
        /// The ability level the group requires, or empty.
        /// </summary>
        public string AbilityLevelId { get; set; }

        /// <summary>
        /// The area the group belongs to.
        /// </summary>
        public string AreaId { get; set; }

        /// <summary>
        /// The locations the group meets in.
        /// </summary>
        public List<string> LocationIds { get; set; }
    }

    /// <summary>
    /// A location an attendee may check in to.
    /// </summary>
    public class LocationOpportunityBag : CheckInItemBag
    {
        /// <summary>
        /// The schedules the location is open for.
        /// </summary>
        public List<string> ScheduleIds { get; set; }
    }

    /// <summary>
    /// A schedule an attendee may check in for.
    /// </summary>
    public class ScheduleOpportunityBag : CheckInItemBag
    {
    }

    /// <summary>
    /// Everything one attendee may choose from.
    /// </summary>
    public class OpportunityCollectionBag
    {
        /// <summary>
        /// The ability levels.
        /// </summary>
        public List<AbilityLevelOpportunityBag> AbilityLevels { get; set; }

        /// <summary>
        /// The areas.
        /// </summary>
        public List<AreaOpportunityBag> Areas { get; set; }

        /// <summary>
        /// The groups.
        /// </summary>
        public List<GroupOpportunityBag> Groups { get; set; }

        /// <summary>
        /// The locations.
        /// </summary>
        public List<LocationOpportunityBag> Locations { get; set; }

        /// <summary>
        /// The schedules.
        /// </summary>
        public List<ScheduleOpportunityBag> Schedules { get; set; }
    }

    /// <summary>
    /// One choice of ability level, area, group, location and schedule.
    /// </summary>
    public class OpportunitySelectionBag
    {
        /// <summary>
        /// The ability level.
        /// </summary>
        public CheckInItemBag AbilityLevel { get; set; }

        /// <summary>
        /// The area.
        /// </summary>
        public CheckInItemBag Area { get; set; }

        /// <summary>
        /// The group.
        /// </summary>
        public CheckInItemBag Group { get; set; }

        /// <summary>
        /// The location.
        /// </summary>
        public CheckInItemBag Location { get; set; }

        /// <summary>
        /// The schedule.
        /// </summary>
        public CheckInItemBag Schedule { get; set; }
    }

    /// <summary>
    /// A person as check-in shows them.
    /// </summary>
    public class PersonBag
    {
        /// <summary>
        /// The person's identifier key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The name the person goes by.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// The person's full name.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// The server-relative URL of the person's photo.
        /// </summary>
        public string PhotoUrl { get; set; }
    }

    /// <summary>
    /// A family member who may be checked in.
    /// </summary>
    public class AttendeeBag
    {
        /// <summary>
        /// The person.
        /// </summary>
        public PersonBag Person { get; set; }

        /// <summary>
        /// Whether the person starts out selected.
        /// </summary>
        public bool IsPreSelected { get; set; }

        /// <summary>
        /// Whether the person cannot be checked in now.
        /// </summary>
        public bool IsUnavailable { get; set; }
    }

    /// <summary>
    /// The kiosk configuration template.
    /// </summary>
    public class ConfigurationTemplateBag
    {
        /// <summary>
        /// Whether the whole family or one person at a time is checked in.
        /// </summary>
        public KioskCheckInMode KioskCheckInType { get; set; }

        /// <summary>
        /// Whether, in family mode, one choice applies to every schedule.
        /// </summary>
        public bool IsSameOptionUsed { get; set; }
    }

    /// <summary>
    /// An attendance record.
    /// </summary>
    public class AttendanceBag
    {
        /// <summary>
        /// The attendance's identifier key.
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// An attendance that was saved or confirmed.
    /// </summary>
    public class RecordedAttendanceBag
    {
        /// <summary>
        /// The attendance.
        /// </summary>
        public AttendanceBag Attendance { get; set; }
    }

    /// <summary>
    /// A request to check one person in with one choice.
    /// </summary>
    public class AttendanceRequestBag
    {
        /// <summary>
        /// The person's identifier key.
        /// </summary>
        public string PersonId { get; set; }

        /// <summary>
        /// What the person checks in to.
        /// </summary>
        public OpportunitySelectionBag Selection { get; set; }
    }

    /// <summary>
    /// The check-in session attendances are saved under.
    /// </summary>
    public class AttendanceSessionRequestBag
    {
        /// <summary>
        /// The session's unique identifier.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Whether the attendances wait for confirmation.
        /// </summary>
        public bool IsPending { get; set; }

        /// <summary>
        /// The family's identifier key.
        /// </summary>
        public string FamilyId { get; set; }
    }

    /// <summary>
    /// A family to save.
    /// </summary>
    public class RegistrationFamilyBag
    {
        /// <summary>
        /// The family's identifier key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The family's name.
        /// </summary>
        public string FamilyName { get; set; }
    }

    /// <summary>
    /// A person to save with a family; an empty <see cref="Id"/> adds a new person.
    /// </summary>
    public class RegistrationPersonBag
    {
        /// <summary>
        /// The person's identifier key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The name the person goes by.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// The person's last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The person's birth date.
        /// </summary>
        public DateTimeOffset? BirthDate { get; set; }

        /// <summary>
        /// Whether the person is an adult of the family.
        /// </summary>
        public bool IsAdult { get; set; }

        /// <summary>
        /// The person's relationship to the family's adults (a group role).
        /// </summary>
        public ListItemBag RelationshipToAdult { get; set; }
    }
}
