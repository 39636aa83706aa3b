using System.Collections.Generic;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// The web paths that open pages of the app.
    /// </summary>
    public class DeepLinkSettings
    {
        /// <summary>
        /// The routes, tried in order.
        /// </summary>
        public List<DeepLinkRoute> DeepLinkRoutes { get; set; } = new List<DeepLinkRoute>();
    }
}
