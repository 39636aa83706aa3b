using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.Groups.GroupScheduleSignup
{
    /// <summary>
    /// Schedule bag
    /// </summary>
    public class GroupScheduleSignUpBag
    {
        /// <summary>
        /// Gets or sets the schedule unique identifier.
        /// </summary>
        /// <value>
        /// The schedule unique identifier.
        /// </value>
        public Guid ScheduleGuid { get; set; }
        /// <summary>
        /// Gets or sets the scheduled date time.
        /// </summary>
        /// <value>
        /// The scheduled date time.
        /// </value>
        public DateTimeOffset ScheduledDateTime { get; set; }
        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>
        /// The locations.
        /// </value>
        public List<GroupScheduleSignUpLocationBag> Locations { get; set; } = new List<GroupScheduleSignUpLocationBag>();
        /// <summary>
        /// Gets or sets the scheduled without location.
        /// </summary>
        /// <value>
        /// The scheduled without location.
        /// </value>
        public int ScheduledWithoutLocation { get; set; }
    }

    /// <summary>
    /// Location bag
    /// </summary>
    public class GroupScheduleSignUpLocationBag
    {
        /// <summary>
        /// Gets or sets the location unique identifier.
        /// </summary>
        /// <value>
        /// The location unique identifier.
        /// </value>
        public Guid LocationGuid { get; set; }
        /// <summary>
        /// Gets or sets the name of the location.
        /// </summary>
        /// <value>
        /// The name of the location.
        /// </value>
        public string LocationName { get; set; }
        /// <summary>
        /// Gets or sets the location order.
        /// </summary>
        /// <value>
        /// The location order.
        /// </value>
        public int LocationOrder { get; set; }
        /// <summary>
        /// Gets or sets the maximum capacity.
        /// </summary>
        /// <value>
        /// The maximum capacity.
        /// </value>
        public int MaximumCapacity { get; set; }
        /// <summary>
        /// Gets or sets the scheduled at location.
        /// </summary>
        /// <value>
        /// The scheduled at location.
        /// </value>
        public int ScheduledAtLocation { get; set; }
        /// <summary>
        /// Gets a value indicating whether [maximum scheduled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [maximum scheduled]; otherwise, <c>false</c>.
        /// </value>
        public bool MaxScheduled 
        { 
            // Computed on every read and has no setter. A serializer may write it out, but a value
            // sent back is never stored here; it always comes from the two counts below.
            get 
            {
                // A MaximumCapacity of 0 means no capacity limit is set, so the location is never
                // reported full.
                if (MaximumCapacity == 0)
                {
                    // For example, capacity 0 with 12 people scheduled still returns false.
                    return false;
                }
                else
                {
                    // Uses >= rather than == so an overbooked location also counts as full. With
                    // capacity 5, both 5 and 6 scheduled return true, and 4 returns false.
                    return ScheduledAtLocation >= MaximumCapacity;
                }
            } 
        }
        /// <summary>
        /// Gets or sets the people needed.
        /// </summary>
        /// <value>
        /// The people needed.
        /// </value>
        public int PeopleNeeded { get; set; }
    }

    /// <summary>
    /// Group Schedule and Sign Up Response bag
    /// </summary>
    public class GroupScheduleSignUpResponseBag
    {
        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public string GroupName { get; set; }
        /// <summary>
        /// Gets or sets the schedules.
        /// </summary>
        /// <value>
        /// The schedules.
        /// </value>
        public List<GroupScheduleSignUpBag> Schedules { get; set; }
    }

    /// <summary>
    /// Schedule Sign Up Request Bag
    /// </summary>
    public class ScheduleSignUpRequestBag
    {
        /// <summary>
        /// Gets or sets the group unique identifier.
        /// </summary>
        /// <value>
        /// The group unique identifier.
        /// </value>
        public Guid GroupGuid { get; set; }
        /// <summary>
        /// Gets or sets the location unique identifier.
        /// </summary>
        /// <value>
        /// The location unique identifier.
        /// </value>
        public Guid? LocationGuid { get; set; }
        /// <summary>
        /// Gets or sets the schedule unique identifier.
        /// </summary>
        /// <value>
        /// The schedule unique identifier.
        /// </value>
        public Guid ScheduleGuid { get; set; }
        /// <summary>
        /// Gets or sets the scheduled date time.
        /// </summary>
        /// <value>
        /// The scheduled date time.
        /// </value>
        public DateTimeOffset ScheduledDateTime { get; set; }
    }
}
