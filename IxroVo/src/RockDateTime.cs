namespace IxroVo
{
    /// <summary>
    /// Dates and times in the organization's time zone.
    /// </summary>
    public static class RockDateTime
    {
        /// <summary>
        /// Gets the time zone of the organization, or the local time zone when none is known.
        /// </summary>
        public static TimeZoneInfo OrgTimeZoneInfo => AppState.Current?.OrganizationTimeZoneInfo ?? TimeZoneInfo.Local;

        /// <summary>
        /// Gets the current date and time in the organization's time zone.
        /// </summary>
        public static DateTime Now => TimeZoneInfo.ConvertTime( DateTime.UtcNow, OrgTimeZoneInfo );

        /// <summary>
        /// Gets the current date in the organization's time zone.
        /// </summary>
        public static DateTime Today => Now.Date;
    }
}
