namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// A button of a workflow form.
    /// </summary>
    public class WorkflowFormButton
    {
        /// <summary>
        /// The text of the button, sent back as the action.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The look of the button: Primary, Secondary, Success, Approve, Info, Warning, Danger, Deny, Default or Cancel.
        /// </summary>
        public string Type { get; set; }
    }
}
