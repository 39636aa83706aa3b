namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The version of the interface between the server's package and the app's code. A package needing a newer version than the app knows cannot be used.
    /// </summary>
    public enum AssemblyAbiVersion
    {
        /// <summary>
        /// The first version.
        /// </summary>
        Version1 = 1,

        /// <summary>
        /// The second version.
        /// </summary>
        Version2 = 2,

        /// <summary>
        /// The third version.
        /// </summary>
        Version3 = 3,

        /// <summary>
        /// The fourth version.
        /// </summary>
        Version4 = 4,

        /// <summary>
        /// The fifth version, the newest this app knows.
        /// </summary>
        Version5 = 5
    }
}
