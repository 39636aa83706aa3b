using System;
using System.Collections.Generic;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A session of the app with the interactions recorded in it, as sent to the server.
    /// </summary>
    public class MobileInteractionSession
    {
        /// <summary>
        /// The unique identifier of the session.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// The name and version of the application.
        /// </summary>
        public string Application { get; set; }

        /// <summary>
        /// The name and version of the operating system.
        /// </summary>
        public string OperatingSystem { get; set; }

        /// <summary>
        /// The interactions recorded in the session.
        /// </summary>
        public List<MobileInteraction> Interactions { get; set; } = new List<MobileInteraction>();
    }
}
