using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// The person entry section of a workflow form.
    /// </summary>
    public class WorkflowFormPersonEntry
    {
        /// <summary>
        /// The content shown above the section.
        /// </summary>
        public string PreHtml { get; set; }

        /// <summary>
        /// The content shown below the section.
        /// </summary>
        public string PostHtml { get; set; }

        /// <summary>
        /// Whether the campus is asked for.
        /// </summary>
        public bool CampusIsVisible { get; set; }

        /// <summary>
        /// Whether the email address is asked for.
        /// </summary>
        public VisibilityTriState EmailEntryOption { get; set; }

        /// <summary>
        /// Whether the mobile phone is asked for.
        /// </summary>
        public VisibilityTriState MobilePhoneEntryOption { get; set; }

        /// <summary>
        /// Whether the birth date is asked for.
        /// </summary>
        public VisibilityTriState BirthdateEntryOption { get; set; }

        /// <summary>
        /// Whether the gender is asked for.
        /// </summary>
        public VisibilityTriState GenderEntryOption { get; set; }

        /// <summary>
        /// Whether the spouse is asked for.
        /// </summary>
        public VisibilityTriState SpouseEntryOption { get; set; }

        /// <summary>
        /// Whether the marital status is asked for.
        /// </summary>
        public VisibilityTriState MaritalStatusEntryOption { get; set; }

        /// <summary>
        /// Whether the address is asked for.
        /// </summary>
        public VisibilityTriState AddressEntryOption { get; set; }

        /// <summary>
        /// The label put before the spouse's fields.
        /// </summary>
        public string SpouseLabel { get; set; }

        /// <summary>
        /// The values to start with.
        /// </summary>
        public WorkflowFormPersonEntryValues Values { get; set; }
    }
}
