// Stands in for the maker's Rock.ViewModels library (not served here): the request and response of
// the check-in block's "save family" action.

using Rock.ViewModels.CheckIn;
using Rock.ViewModels.Utility;

namespace Rock.ViewModels.Blocks.CheckIn
{
    /// <summary>
    /// Asks to save a family and its people.
    /// </summary>
    public class SaveFamilyOptionsBag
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
        /// The family.
        /// </summary>
        public ValidPropertiesBox<RegistrationFamilyBag> Family { get; set; }

        /// <summary>
        /// The people to add or change.
        /// </summary>
        public List<ValidPropertiesBox<RegistrationPersonBag>> People { get; set; }

        /// <summary>
        /// The identifier keys of people to take out of the family.
        /// </summary>
        public List<string> RemovedPersonIds { get; set; }
    }

    /// <summary>
    /// The answer to <see cref="SaveFamilyOptionsBag"/>; the app only checks that one came.
    /// </summary>
    public class SaveFamilyResponseBag
    {
    }
}
