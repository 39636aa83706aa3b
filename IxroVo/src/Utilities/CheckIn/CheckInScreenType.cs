namespace IxroVo.Utilities.CheckIn
{
    /// <summary>
    /// The screens of the check-in process.
    /// </summary>
    public enum CheckInScreenType
    {
        /// <summary>No screen.</summary>
        None = 0,

        /// <summary>The welcome screen, where the family is searched for.</summary>
        Welcome = 1,

        /// <summary>The people of the family are chosen.</summary>
        PersonSelect = 2,

        /// <summary>The ability level is chosen.</summary>
        AbilityLevelSelect = 3,

        /// <summary>The area is chosen.</summary>
        AreaSelect = 4,

        /// <summary>The group is chosen.</summary>
        GroupSelect = 5,

        /// <summary>The location is chosen.</summary>
        LocationSelect = 6,

        /// <summary>The schedule is chosen.</summary>
        ScheduleSelect = 7,

        /// <summary>The check-in is done.</summary>
        Success = 8,

        /// <summary>Something went wrong.</summary>
        Error = 9
    }
}
