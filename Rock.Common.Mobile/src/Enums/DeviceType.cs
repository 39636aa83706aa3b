namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The kind of device the app runs on.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Not known.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// A phone.
        /// </summary>
        Phone = 1,

        /// <summary>
        /// A tablet.
        /// </summary>
        Tablet = 2,

        /// <summary>
        /// A watch.
        /// </summary>
        Watch = 3
    }
}
