using System;

namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// The values of the person entry section.
    /// </summary>
    public class WorkflowFormPersonEntryValues
    {
        /// <summary>
        /// The person.
        /// </summary>
        public MobilePerson Person { get; set; }

        /// <summary>
        /// The spouse, or null.
        /// </summary>
        public MobilePerson Spouse { get; set; }

        /// <summary>
        /// The marital status.
        /// </summary>
        public Guid? MaritalStatusGuid { get; set; }

        /// <summary>
        /// The address.
        /// </summary>
        public MobileAddress Address { get; set; }
    }
}
