// Stands in for the maker's Rock.ViewModels library (not served here): the requests and
// responses of the check-in block actions.

using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Utility;

namespace Rock.ViewModels.Rest.CheckIn
{
    /// <summary>
    /// Asks for the members of the family being checked in.
    /// </summary>
    public class FamilyMembersOptionsBag
    {
        /// <summary>
        /// The kiosk's identifier key.
        /// </summary>
        public string KioskId { get; set; }

        /// <summary>
        /// The configuration template's identifier key.
        /// </summary>
        public string ConfigurationTemplateId { get; set; }

        /// <summary>
        /// The areas to check in to.
        /// </summary>
        public List<string> AreaIds { get; set; }

        /// <summary>
        /// The locations to check in to.
        /// </summary>
        public List<string> LocationIds { get; set; }
    }

    /// <summary>
    /// The members of the family being checked in.
    /// </summary>
    public class FamilyMembersResponseBag
    {
        /// <summary>
        /// The family.
        /// </summary>
        public ListItemBag PrimaryFamily { get; set; }

        /// <summary>
        /// The people who may be checked in.
        /// </summary>
        public List<AttendeeBag> People { get; set; }

        /// <summary>
        /// The configuration template.
        /// </summary>
        public ConfigurationTemplateBag ConfigurationTemplate { get; set; }

        /// <summary>
        /// The family's current attendances.
        /// </summary>
        public List<AttendanceBag> CurrentlyCheckedInAttendances { get; set; }

        /// <summary>
        /// The schedules open for check-in.
        /// </summary>
        public List<ScheduleOpportunityBag> PossibleSchedules { get; set; }
    }

    /// <summary>
    /// Asks what one person may check in to.
    /// </summary>
    public class AttendeeOpportunitiesOptionsBag
    {
        /// <summary>
        /// The person's identifier key.
        /// </summary>
        public string PersonId { get; set; }

        /// <summary>
        /// The kiosk's identifier key.
        /// </summary>
        public string KioskId { get; set; }

        /// <summary>
        /// The configuration template's identifier key.
        /// </summary>
        public string ConfigurationTemplateId { get; set; }

        /// <summary>
        /// The areas to check in to.
        /// </summary>
        public List<string> AreaIds { get; set; }

        /// <summary>
        /// The locations to check in to.
        /// </summary>
        public List<string> LocationIds { get; set; }
    }

    /// <summary>
    /// What one person may check in to.
    /// </summary>
    public class AttendeeOpportunitiesResponseBag
    {
        /// <summary>
        /// The choices.
        /// </summary>
        public OpportunityCollectionBag Opportunities { get; set; }
    }

    /// <summary>
    /// Asks to save attendances.
    /// </summary>
    public class SaveAttendanceOptionsBag
    {
        /// <summary>
        /// The configuration template's identifier key.
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// The kiosk's identifier key.
        /// </summary>
        public string KioskId { get; set; }

        /// <summary>
        /// The session the attendances belong to.
        /// </summary>
        public AttendanceSessionRequestBag Session { get; set; }

        /// <summary>
        /// The attendances to save.
        /// </summary>
        public List<AttendanceRequestBag> Requests { get; set; }
    }

    /// <summary>
    /// The saved attendances.
    /// </summary>
    public class SaveAttendanceResponseBag
    {
        /// <summary>
        /// The attendances.
        /// </summary>
        public List<RecordedAttendanceBag> Attendances { get; set; }

        /// <summary>
        /// The template of the screen that follows.
        /// </summary>
        public string Template { get; set; }
    }

    /// <summary>
    /// Asks to confirm the pending attendances of a session.
    /// </summary>
    public class ConfirmAttendanceOptionsBag
    {
        /// <summary>
        /// The configuration template's identifier key.
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// The kiosk's identifier key.
        /// </summary>
        public string KioskId { get; set; }

        /// <summary>
        /// The session to confirm.
        /// </summary>
        public Guid SessionGuid { get; set; }
    }

    /// <summary>
    /// The confirmed attendances.
    /// </summary>
    public class ConfirmAttendanceResponseBag
    {
        /// <summary>
        /// The attendances.
        /// </summary>
        public List<RecordedAttendanceBag> Attendances { get; set; }

        /// <summary>
        /// The template of the screen that follows.
        /// </summary>
        public string Template { get; set; }
    }
}
