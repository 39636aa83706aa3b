using System;
using System.Collections.Generic;
using Rock.Common.Mobile.Enums;

namespace Rock.Common.Mobile
{
    /// <summary>
    /// The application package: everything the app needs to show the application as set up on
    /// the server. The lists are always present, though they may be empty.
    /// </summary>
    public class UpdatePackage
    {
        /// <summary>
        /// The newest interface version the package needs from the app.
        /// </summary>
        public AssemblyAbiVersion RequiredAbiVersion { get; set; }

        /// <summary>
        /// The identifier of this version of the package.
        /// </summary>
        public int ApplicationVersionId { get; set; }

        /// <summary>
        /// The application's CSS.
        /// </summary>
        public string CssStyles { get; set; }

        /// <summary>
        /// The kind of shell the application uses.
        /// </summary>
        public ShellType ApplicationType { get; set; }

        /// <summary>
        /// The page people log in on.
        /// </summary>
        public Guid? LoginPageGuid { get; set; }

        /// <summary>
        /// The page people edit their profile on.
        /// </summary>
        public Guid? ProfileDetailsPageGuid { get; set; }

        /// <summary>
        /// The page interactive experiences are shown on.
        /// </summary>
        public Guid? InteractiveExperiencePageGuid { get; set; }

        /// <summary>
        /// The page an SMS conversation is shown on.
        /// </summary>
        public Guid? SmsConversationPageGuid { get; set; }

        /// <summary>
        /// Whether tabs are shown at the bottom on Android.
        /// </summary>
        public bool TabsOnBottomOnAndroid { get; set; }

        /// <summary>
        /// The Lava that picks the homepage.
        /// </summary>
        public string HomepageRoutingLogic { get; set; }

        /// <summary>
        /// Whether the app waits to ask for notification permission instead of asking at launch.
        /// </summary>
        public bool DoNotEnableNotificationsAtLaunch { get; set; }

        /// <summary>
        /// A value that, when changed, makes every device send its push token again.
        /// </summary>
        public string PushTokenUpdateValue { get; set; }

        /// <summary>
        /// The look of the application.
        /// </summary>
        public AppearanceSettings AppearanceSettings { get; set; }

        /// <summary>
        /// The web paths that open pages of the app.
        /// </summary>
        public DeepLinkSettings DeepLinkSettings { get; set; }

        /// <summary>
        /// The rules for formatting phone numbers.
        /// </summary>
        public List<MobilePhoneFormat> PhoneFormats { get; set; } = new List<MobilePhoneFormat>();

        /// <summary>
        /// The domain of the Auth0 login.
        /// </summary>
        public string Auth0ClientDomain { get; set; }

        /// <summary>
        /// The client identifier of the Auth0 login.
        /// </summary>
        public string Auth0ClientId { get; set; }

        /// <summary>
        /// The client identifier of the Entra login.
        /// </summary>
        public string EntraClientId { get; set; }

        /// <summary>
        /// The tenant identifier of the Entra login.
        /// </summary>
        public string EntraTenantId { get; set; }

        /// <summary>
        /// Whether the application uses the legacy styles.
        /// </summary>
        public bool UseLegacyStyles { get; set; }

        /// <summary>
        /// Whether the application uses the standard styles.
        /// </summary>
        public bool UseStandardStyles { get; set; }

        /// <summary>
        /// The identifier of the organization's time zone.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// The layouts pages are shown in.
        /// </summary>
        public List<MobileLayout> Layouts { get; set; } = new List<MobileLayout>();

        /// <summary>
        /// The pages, each parent listed before its children.
        /// </summary>
        public List<MobilePage> Pages { get; set; } = new List<MobilePage>();

        /// <summary>
        /// The blocks on the pages.
        /// </summary>
        public List<MobileBlock> Blocks { get; set; } = new List<MobileBlock>();

        /// <summary>
        /// The rules of who may see pages and blocks.
        /// </summary>
        public List<MobileAuthenticationRule> AuthenticationRules { get; set; } = new List<MobileAuthenticationRule>();

        /// <summary>
        /// The campuses.
        /// </summary>
        public List<MobileCampus> Campuses { get; set; } = new List<MobileCampus>();

        /// <summary>
        /// The defined values the app uses, such as countries and states.
        /// </summary>
        public List<MobileDefinedValue> DefinedValues { get; set; } = new List<MobileDefinedValue>();
    }
}
