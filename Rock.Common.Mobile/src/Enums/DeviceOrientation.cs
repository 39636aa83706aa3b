namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The orientation of the device's screen.
    /// </summary>
    public enum DeviceOrientation
    {
        /// <summary>
        /// Not known, or not locked.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Taller than wide.
        /// </summary>
        Portrait = 1,

        /// <summary>
        /// Wider than tall.
        /// </summary>
        Landscape = 2
    }
}
