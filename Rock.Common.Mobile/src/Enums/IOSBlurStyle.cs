namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The blur applied behind a view on iOS.
    /// </summary>
    public enum IOSBlurStyle
    {
        /// <summary>
        /// No blur.
        /// </summary>
        None = 0,

        /// <summary>
        /// A light blur.
        /// </summary>
        Light = 1
    }
}
