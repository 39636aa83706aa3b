using System;
using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Crm.PersonProfile
{
    /// <summary>
    /// Contains information about what settings Rock NMI needs to know
    /// in order to correctly initialize our block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets the suffix values.
        /// </summary>
        /// <value>
        /// The suffix values.
        /// </value>
        public List<ListItemViewModel> SuffixValues { get; set; }

        /// <summary>
        /// Gets or sets the connection status values.
        /// </summary>
        /// <value>
        /// The connection status values.
        /// </value>
        public List<ListItemViewModel> ConnectionStatusValues { get; set; }

        /// <summary>
        /// Gets or sets the record status values.
        /// </summary>
        /// <value>
        /// The record status values.
        /// </value>
        public List<ListItemViewModel> RecordStatusValues { get; set; }

        /// <summary>
        /// Gets or sets the reason a Person was inactive.
        /// </summary>
        /// <value>
        /// The inactive reason values.
        /// </value>
        public List<ListItemViewModel> InactiveReasonValues { get; set; }

        /// <summary>
        /// Gets or sets the grade values.
        /// </summary>
        /// <value>
        /// The grade values.
        /// </value>
        public List<ListItemViewModel> GradeValues { get; set; }

        /// <summary>
        /// Gets or sets the marital status values.
        /// </summary>
        /// <value>
        /// The marital status values.
        /// </value>
        public List<ListItemViewModel> MaritalStatusValues { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show demographics panel].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show demographics panel]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowDemographicsPanel { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [show contact information panel].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show contact information panel]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowContactInformationPanel { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier of the block instance's ReminderPage page.
        /// </summary>
        /// <value>
        /// The <see cref="Guid"/> of the block instance's ReminderPage page.
        /// </value>
        public Guid? ReminderPageGuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reminders configured.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is reminders configured; otherwise, <c>false</c>.
        /// </value>
        public bool AreRemindersConfigured { get; set; }
    }
}
