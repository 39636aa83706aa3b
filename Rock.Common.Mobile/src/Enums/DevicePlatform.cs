namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The operating system the app runs on.
    /// </summary>
    public enum DevicePlatform
    {
        /// <summary>
        /// Not known.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Apple iOS.
        /// </summary>
        iOS = 1,

        /// <summary>
        /// Google Android.
        /// </summary>
        Android = 2
    }
}
