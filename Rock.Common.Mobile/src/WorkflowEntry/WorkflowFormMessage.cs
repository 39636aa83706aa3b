namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// A message a workflow shows instead of a form.
    /// </summary>
    public class WorkflowFormMessage
    {
        /// <summary>
        /// The kind of message.
        /// </summary>
        public WorkflowFormMessageType Type { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The text, the XAML, or the page to go to, by the kind of message.
        /// </summary>
        public string Content { get; set; }
    }
}
