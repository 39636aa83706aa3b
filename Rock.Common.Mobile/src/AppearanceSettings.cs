using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// The look of the application, as set on the server.
    /// </summary>
    public class AppearanceSettings
    {
        /// <summary>
        /// The background color of the navigation bar.
        /// </summary>
        public string BarBackgroundColor { get; set; }

        /// <summary>
        /// The color of the menu button.
        /// </summary>
        public string MenuButtonColor { get; set; }

        /// <summary>
        /// The color of the activity indicator.
        /// </summary>
        public string ActivityIndicatorColor { get; set; }

        /// <summary>
        /// The URL of the logo shown in the flyout.
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// The XAML of the flyout menu.
        /// </summary>
        public string FlyoutXaml { get; set; }

        /// <summary>
        /// The XAML of the actions on the navigation bar.
        /// </summary>
        public string NavigationBarActionsXaml { get; set; }

        /// <summary>
        /// Colors added to or replacing the palette, by name.
        /// </summary>
        public Dictionary<string, string> PaletteColors { get; set; }

        /// <summary>
        /// Whether the navigation bar is transparent on iOS.
        /// </summary>
        public bool IOSEnableNavbarTransparency { get; set; }

        /// <summary>
        /// The blur behind the navigation bar on iOS.
        /// </summary>
        public IOSBlurStyle IOSNavbarBlurStyle { get; set; }

        /// <summary>
        /// The orientation phones are locked in; Undefined when not locked.
        /// </summary>
        public DeviceOrientation LockedPhoneOrientation { get; set; }

        /// <summary>
        /// The orientation tablets are locked in; Undefined when not locked.
        /// </summary>
        public DeviceOrientation LockedTabletOrientation { get; set; }
    }
}
