namespace IxroVo
{
    /// <summary>
    /// The color of the text in the status bar.
    /// </summary>
    public enum StatusBarStyle
    {
        /// <summary>Light text, for a dark bar.</summary>
        Light = 0,

        /// <summary>Dark text, for a light bar.</summary>
        Dark = 1
    }
}
