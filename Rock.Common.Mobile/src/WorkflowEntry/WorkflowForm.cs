using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile.Blocks.WorkflowEntry
{
    /// <summary>
    /// A form of a workflow, or the message shown when there is no form.
    /// </summary>
    public class WorkflowForm
    {
        /// <summary>
        /// The workflow the form belongs to.
        /// </summary>
        public Guid? WorkflowGuid { get; set; }

        /// <summary>
        /// The content shown above the fields.
        /// </summary>
        public string HeaderHtml { get; set; }

        /// <summary>
        /// The content shown below the fields.
        /// </summary>
        public string FooterHtml { get; set; }

        /// <summary>
        /// The fields.
        /// </summary>
        public List<MobileField> Fields { get; set; }

        /// <summary>
        /// The person entry section, or null.
        /// </summary>
        public WorkflowFormPersonEntry PersonEntry { get; set; }

        /// <summary>
        /// The buttons.
        /// </summary>
        public List<WorkflowFormButton> Buttons { get; set; }

        /// <summary>
        /// The message shown instead of a form, or null.
        /// </summary>
        public WorkflowFormMessage Message { get; set; }
    }
}
