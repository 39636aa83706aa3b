using System;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// A page of the application package.
    /// </summary>
    public class MobilePage
    {
        /// <summary>
        /// The unique identifier of the page.
        /// </summary>
        public Guid PageGuid { get; set; }

        /// <summary>
        /// The layout the page is shown in.
        /// </summary>
        public Guid LayoutGuid { get; set; }

        /// <summary>
        /// The parent page, or null for a top-level page.
        /// </summary>
        public Guid? ParentPageGuid { get; set; }

        /// <summary>
        /// The title of the page.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Whether the page is listed in the navigation (older servers).
        /// </summary>
        public bool DisplayInNav { get; set; }

        /// <summary>
        /// When the page is listed in the navigation.
        /// </summary>
        public DisplayInNavWhen DisplayInNavWhen { get; set; }

        /// <summary>
        /// The URL of the page's icon.
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// The order of the page among its siblings.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The Lava run when the page is shown.
        /// </summary>
        public string LavaEventHandler { get; set; }

        /// <summary>
        /// Who may view the page.
        /// </summary>
        public string AuthorizationRules { get; set; }

        /// <summary>
        /// The CSS classes of the page.
        /// </summary>
        public string CssClasses { get; set; }

        /// <summary>
        /// The CSS of the page.
        /// </summary>
        public string CssStyles { get; set; }

        /// <summary>
        /// Whether the navigation bar is hidden.
        /// </summary>
        public bool HideNavigationBar { get; set; }

        /// <summary>
        /// Whether the page is shown full screen.
        /// </summary>
        public bool ShowFullScreen { get; set; }

        /// <summary>
        /// Whether the page reloads each time it is shown.
        /// </summary>
        public bool AutoRefresh { get; set; }

        /// <summary>
        /// What the page is.
        /// </summary>
        public MobilePageType PageType { get; set; }

        /// <summary>
        /// The URL of a web page, for Browser and ExternalBrowser pages.
        /// </summary>
        public string WebPageUrl { get; set; }
    }
}
