using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Groups.GroupSchedulePreference
{
    /// <summary>
    /// Contains information about what content is to be shown on the client.
    /// </summary>
    public class GetPreferencePageContentViewModel
    {
        /// <summary>
        /// Gets or sets the length of the window.
        /// </summary>
        /// <value>
        /// The length of the window.
        /// </value>
        public int SelectedOffset { get; set; }

        /// <summary>
        /// Gets or sets the selected schedule.
        /// </summary>
        /// <value>
        /// The selected schedule.
        /// </value>
        public Guid SelectedSchedule { get; set; }

        /// <summary>
        /// Gets or sets the start date of unavailability date range.
        /// </summary>
        /// <value>
        /// The start date of unavailability date range.
        /// </value>
        public DateTimeOffset? SelectedStartDate { get; set; }

        /// <summary>
        /// Gets or sets the list items.
        /// </summary>
        /// <value>
        /// The list items.
        /// </value>
        public List<Rock.Common.Mobile.ViewModel.ListItemViewModel> ListItems { get; set; }

        /// <summary>
        /// Gets or sets the assignment schedule and location.
        /// </summary>
        /// <value>
        /// The assignment schedule and location.
        /// </value>
        public List<AssignmentScheduleAndLocation> AssignmentScheduleAndLocations { get; set; }

    }
    
    /// <summary>
    /// Pairs the schedule and the location of one assignment, each as a list item for display or
    /// selection.
    /// </summary>
    public class AssignmentScheduleAndLocation
    {
        /// <summary>
        /// The schedule side of the pair. It has no initializer, so it may be null.
        /// </summary>
        public Rock.Common.Mobile.ViewModel.ListItemViewModel ScheduleListItem { get; set; }

        /// <summary>
        /// The location side of the pair. It may be null independently of ScheduleListItem.
        /// </summary>
        public Rock.Common.Mobile.ViewModel.ListItemViewModel LocationListItem { get; set; }
    }
}
