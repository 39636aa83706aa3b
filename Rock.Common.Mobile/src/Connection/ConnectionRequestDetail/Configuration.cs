/*
 * Request detail block settings: optional GUIDs of the person profile, group detail, workflow and
 * reminder pages, plus flags for reminders being configured and for showing transfer.
 */
using System;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Connection.ConnectionRequestDetail
{
    public class Configuration
    {
        public Guid? PersonProfilePageGuid { get; set; }
        public Guid? GroupDetailPageGuid { get; set; }
        public Guid? WorkflowPageGuid { get; set; }
        public Guid? ReminderPageGuid { get; set; }
        public bool AreRemindersConfigured { get; set; }
        public bool ShowTransferOption { get; set; }
    }
}
