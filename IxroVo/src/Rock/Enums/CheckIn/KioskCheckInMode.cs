namespace Rock.Enums.CheckIn
{
    /// <summary>
    /// Defines the mode of operation for a kiosk.
    /// </summary>
    public enum KioskCheckInMode
    {
        /// <summary>
        /// Multiple family searches can be performed.
        /// </summary>
        Individual = 0,

        /// <summary>
        /// One family search unless there are linked tablets.
        /// </summary>
        Family = 1
    }
}
