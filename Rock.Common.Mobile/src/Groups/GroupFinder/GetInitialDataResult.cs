using System;
using System.Collections.Generic;

using Rock.Common.Mobile.ViewModel;

namespace Rock.Common.Mobile.Blocks.Groups.GroupFinder
{
    /// <summary>
    /// Get group finder initial data
    /// </summary>
    public class GetInitialDataResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether [show results].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show results]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowResults { get; set; }

        /// <summary>
        /// Gets or sets the named locations.
        /// </summary>
        /// <value>
        /// The named locations.
        /// </value>
        public List<GroupFinderNamedLocation> NamedLocations { get; set; }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        public GroupFilter Filter { get; set; }

        /// <summary>
        /// Gets or sets the result content.
        /// </summary>
        /// <value>
        /// The result content.
        /// </value>
        public string ResultContent { get; set; }
    }

    /// <summary>
    /// The search criteria for the group finder. Each criterion is nullable so that "not filtered"
    /// is distinct from a real value. For example, a non-nullable DayOfWeek would default to Sunday
    /// (0) and silently filter to Sunday groups. Attributes maps each attribute key to the list of
    /// values chosen for it.
    /// </summary>
    public class GroupFilter
    {
        /// <summary>
        /// Gets or sets the campus unique identifier.
        /// </summary>
        /// <value>
        /// The campus unique identifier.
        /// </value>
        public Guid? CampusGuid { get; set; }

        /// <summary>
        /// Gets or sets the day of week.
        /// </summary>
        /// <value>
        /// The day of week.
        /// </value>
        public DayOfWeek? DayOfWeek { get; set; }

        /// <summary>
        /// Gets or sets the time period of day.
        /// </summary>
        /// <value>
        /// The time period of day.
        /// </value>
        public TimePeriodOfDay? TimePeriodOfDay { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public GroupFinderLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public Dictionary<string, List<string>> Attributes { get; set; }
    }

    /// <summary>
    /// A pair of coordinates. Latitude and Longitude are nullable separately, so a received
    /// location may carry only one of them.
    /// </summary>
    public class GroupFinderLocation
    {
        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        public double? Latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        public double? Longitude { get; set; }
    }

    /// <summary>
    /// A preset place offered in NamedLocations, with a Title and Description. Its Location carries
    /// the coordinates, which can stand in for GroupFilter.Location.
    /// </summary>
    public class GroupFinderNamedLocation
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid Guid { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public GroupFinderLocation Location { get; set; }
    }
}
