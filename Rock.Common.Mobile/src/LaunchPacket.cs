using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// What the server tells the app at each start: the newest package version and who is logged in.
    /// </summary>
    public class LaunchPacket
    {
        /// <summary>
        /// The identifier of the newest version of the application package.
        /// </summary>
        public int LatestVersionId { get; set; }

        /// <summary>
        /// The URL the newest application package is downloaded from.
        /// </summary>
        public string LatestVersionSettingsUrl { get; set; }

        /// <summary>
        /// The person logged in, or null.
        /// </summary>
        public MobilePerson CurrentPerson { get; set; }

        /// <summary>
        /// The unique identifier the server gave this device.
        /// </summary>
        public Guid? PersonalDeviceGuid { get; set; }

        /// <summary>
        /// Whether the person logged in is a site administrator.
        /// </summary>
        public bool IsSiteAdministrator { get; set; }

        /// <summary>
        /// The version of the server.
        /// </summary>
        public string RockVersion { get; set; }
    }
}
