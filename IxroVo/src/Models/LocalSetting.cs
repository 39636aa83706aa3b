/*
 * Holds the app's downloaded configuration as one SQLite row. Phone formats, appearance and deep
 * link settings live in JSON text columns. They are exposed through [Ignore] properties that
 * deserialize on every read and serialize on every write.
 */
using System;
using System.Collections.Generic;
using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalSetting : Entity<LocalSetting>
    {
        public string CssStyles { get; set; }

        public ShellType ApplicationType { get; set; }

        public int VersionId { get; set; }

        public bool TabsOnBottomOnAndroid { get; set; }

        public Guid? LoginPageGuid { get; set; }

        public Guid? ProfileDetailsPageGuid { get; set; }

        public Guid? InteractiveExperiencePageGuid { get; set; }

        public Guid? SmsConversationPageGuid { get; set; }

        public string ApplicationAppearanceSettingsStore { get; set; }

        public string DeepLinkSettingsStore { get; set; }

        public string PhoneFormatsStore { get; set; }

        public Guid? PersonalDeviceGuid { get; set; }

        public string RockServerVersion { get; set; }

        public string OrganizationTimeZone { get; set; }

        public string HomepageRoutingLogic { get; set; }

        public bool DoNotEnableNotificationsAtLaunch { get; set; }

        public string PushTokenUpdateValue { get; set; }

        public string Auth0ClientId { get; set; }

        public string Auth0ClientDomain { get; set; }

        public string EntraTenantId { get; set; }

        public string EntraClientId { get; set; }

        public bool UseStandardStyles { get; set; }

        public bool UseLegacyStyles { get; set; }

        [Ignore]
        public List<MobilePhoneFormat> PhoneFormats
        {
            get
            {
                // Nothing is cached: each read builds a new list, so changes to it are kept only
                // when it is assigned back. A null or unreadable column gives an empty list.
                return PhoneFormatsStore.FromJsonOrNull<List<MobilePhoneFormat>>() ?? new List<MobilePhoneFormat>();
            }
            set
            {
                PhoneFormatsStore = value.ToJson();
            }
        }

        [Ignore]
        public AppearanceSettings ApplicationAppearanceSettings
        {
            get
            {
                // Missing or unreadable JSON yields a default AppearanceSettings rather than null.
                return ApplicationAppearanceSettingsStore.FromJsonOrNull<AppearanceSettings>() ?? new AppearanceSettings();
            }
            set
            {
                ApplicationAppearanceSettingsStore = value.ToJson();
            }
        }

        [Ignore]
        public DeepLinkSettings DeepLinkSettings
        {
            get
            {
                // Same fallback here, producing a default DeepLinkSettings.
                return DeepLinkSettingsStore.FromJsonOrNull<Rock.Common.Mobile.DeepLinkSettings>() ?? new Rock.Common.Mobile.DeepLinkSettings();
            }
            set
            {
                DeepLinkSettingsStore = value.ToJson();
            }
        }
    }
}
