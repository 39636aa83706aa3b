namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// The settings of the workflow entry block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// The key of the attribute a scanned code is put in; when set, the block starts with a scan.
        /// </summary>
        public string ScanAttribute { get; set; }
    }
}
