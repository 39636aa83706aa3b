namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// The kind of message a workflow shows instead of a form.
    /// </summary>
    public enum WorkflowFormMessageType
    {
        /// <summary>
        /// An information message.
        /// </summary>
        Information = 0,

        /// <summary>
        /// A warning message.
        /// </summary>
        Warning = 1,

        /// <summary>
        /// An error message.
        /// </summary>
        Error = 2,

        /// <summary>
        /// Content given as XAML.
        /// </summary>
        Xaml = 3,

        /// <summary>
        /// A page to go to.
        /// </summary>
        Navigate = 4
    }
}
