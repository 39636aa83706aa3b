namespace Rock.Enums.CheckIn.Labels
{
    /// <summary>
    /// Dithering strategy to be used when converting image label assets to monochrome format.
    /// X at each level means to how it will behave at each level.
    /// Error Diffusion algorithms can be relatively slow.
    /// Use of ordered dithering mode is recommended when generating labels on the fly
    /// to ensure good image quality and low latency assuming that generated ZPL is cached for resue.
    /// </summary>
    public enum DitherMode
    {
        /// <summary>
        /// No dithering. (X not applied.)
        /// </summary>
        None = 0,

        /// <summary>
        /// Ordered dithering.
        /// </summary>
        Fast = 1,

        /// <summary>
        /// Riemersma dithering. (XXXX not applied.)
        /// </summary>
        Quality = 2
    }
}
