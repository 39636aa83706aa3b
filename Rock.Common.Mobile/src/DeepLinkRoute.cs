using System;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A web path that opens a page of the app.
    /// </summary>
    public class DeepLinkRoute
    {
        /// <summary>
        /// The path, with segments in braces naming parameters, e.g. "group/{GroupGuid}".
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// The page the path opens.
        /// </summary>
        public Guid MobilePageGuid { get; set; }
    }
}
