 using System;
using System.Collections.Generic;
using System.Linq;

namespace Rock.Common.Mobile.Blocks.Groups.GroupRegistration
{
    /// <summary>
    /// Information gained from registering, including where to go when
    /// finished, a result message to be shown, etc.
    /// </summary>
    public class RegisterResult
    {
        /// <summary>
        /// Gets or sets the result page to navigate to.
        /// </summary>
        /// <value>
        /// The result page to navigate to.
        /// </value>
        public Guid? ResultPage { get; set; }

        /// <summary>
        /// Gets or sets the query parameters to send to the ResultPage.
        /// </summary>
        /// <value>
        /// A dictionary of string key, string value parameters.
        /// </value>
        public Dictionary<string, string> ResultPageQueryParameters { get; set; }

        /// <summary>
        /// Gets or sets the content to display instead of navigating to a
        /// result page. Usually displayed in an alert modal.
        /// </summary>
        /// <value>
        /// The content to display instead of navigating to a result page.
        /// </value>
        public string Content { get; set; }
    }
}
