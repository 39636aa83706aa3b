namespace IxroVo
{
    /// <summary>
    /// What the shared code asks only of the Android platform.
    /// </summary>
    public interface IAndroidPlatformUtils
    {
        /// <summary>
        /// Sets the color of the status bar.
        /// </summary>
        /// <param name="color">The color.</param>
        void SetStatusBarColor( Color color );
    }
}
