namespace Rock.Common.Mobile.Blocks.Cms.StructuredContentView
{
    /// <summary>
    /// The settings of the structured content view block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The XAML shown when there is no document.
        /// </summary>
        public string DocumentNotFoundContent { get; set; }
    }
}
