/*
 * Replaces the locally stored settings, layouts, pages, blocks, authorization rules, campuses and
 * defined values with the contents of an update package. Every section except settings deletes all
 * of its existing rows and then saves new ones. Later sections depend on earlier ones through
 * Guid-to-Id dictionaries: layouts feed pages, pages feed blocks, and both pages and blocks feed
 * authorization rules. That fixes the call order in UpdateDatabase. Profiler marks are written
 * around each step, but they do not affect the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using IxroVo.Models;

namespace IxroVo
{
    /// <summary>
    /// Extension methods that apply to the <see cref="UpdatePackage"/> entity.
    /// </summary>
    public static class UpdatePackageExtension
    {
        /// <summary>
        /// Updates the database using the given information.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        public static void UpdateDatabase( this UpdatePackage updatePackage )
        {
            // A null package leaves every table untouched, since nothing has been deleted yet.
            if( updatePackage == null)
            {
                return;
            }

            // Each lookup is filled by one step and read by later ones, which is why the calls
            // below must keep this order.
            var layoutLookup = new Dictionary<Guid, int>();
            var pageLookup = new Dictionary<Guid, int>();
            var blockLookup = new Dictionary<Guid, int>();

            UpdateSettings( updatePackage );
            UpdateLayouts( updatePackage, layoutLookup );
            UpdatePages( updatePackage, layoutLookup, pageLookup );
            UpdateBlocks( updatePackage, pageLookup, blockLookup );
            UpdateAuthorizationRules( updatePackage, pageLookup, blockLookup );
            UpdateCampuses( updatePackage );
            UpdateDefinedValues( updatePackage );
        }

        /// <summary>
        /// Updates the local layout cache.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        /// <param name="layoutLookup">The layout lookup to be populated with the (Key) Unique Id to the (Value) Id property for quick lookup reference.</param>
        private static void UpdateLayouts( UpdatePackage updatePackage, Dictionary<Guid, int> layoutLookup )
        {
            // Rows are rebuilt from scratch rather than merged, so any layout missing from the
            // package disappears.
            Models.LocalLayoutService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Layouts");

            foreach ( var layout in updatePackage.Layouts )
            {
                var localLayout = new Models.LocalLayout
                {
                    Guid = layout.LayoutGuid,
                    LayoutXaml = layout.LayoutXaml,
                    Name = layout.Name
                };

                IxroVo.Models.LocalLayoutService.Save( localLayout );
                // The Id is read only after Save, so the lookup records the stored row's key. A
                // duplicate LayoutGuid in the package makes Add throw.
                layoutLookup.Add( localLayout.Guid, localLayout.Id );
            }
            Utilities.Profiler.Mark( "Layouts Saved" );
        }

        /// <summary>
        /// Updates the settings in the local settings cache.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        private static void UpdateSettings( UpdatePackage updatePackage )
        {
            Utilities.Profiler.Mark( "Saving Settings to Database" );

            // The existing settings row is reused when present, so fields not assigned below keep
            // their stored values.
            var settings = LocalSettingService.GetCurrentSettings();
            if( settings == null )
            {
                settings = new Models.LocalSetting();
            }

            settings.VersionId = updatePackage.ApplicationVersionId;
            settings.CssStyles = updatePackage.CssStyles;
            settings.ApplicationType = updatePackage.ApplicationType;
            settings.LoginPageGuid = updatePackage.LoginPageGuid;
            settings.ProfileDetailsPageGuid = updatePackage.ProfileDetailsPageGuid;
            settings.InteractiveExperiencePageGuid = updatePackage.InteractiveExperiencePageGuid;
            settings.SmsConversationPageGuid = updatePackage.SmsConversationPageGuid;
            settings.TabsOnBottomOnAndroid = updatePackage.TabsOnBottomOnAndroid;
            settings.HomepageRoutingLogic = updatePackage.HomepageRoutingLogic;
            settings.DoNotEnableNotificationsAtLaunch = updatePackage.DoNotEnableNotificationsAtLaunch;
            settings.PushTokenUpdateValue = updatePackage.PushTokenUpdateValue;
            settings.ApplicationAppearanceSettings = updatePackage.AppearanceSettings;
            settings.DeepLinkSettings = updatePackage.DeepLinkSettings;
            settings.PhoneFormats = updatePackage.PhoneFormats;
            settings.Auth0ClientDomain = updatePackage.Auth0ClientDomain;
            settings.Auth0ClientId = updatePackage.Auth0ClientId;
            settings.EntraClientId = updatePackage.EntraClientId;
            settings.EntraTenantId = updatePackage.EntraTenantId;
            settings.UseLegacyStyles = updatePackage.UseLegacyStyles;
            settings.UseStandardStyles = updatePackage.UseStandardStyles;

            LocalSettingService.Save( settings );

            // The time zone goes only into the in-memory AppState, not into the saved settings.
            AppState.Current.OrganizationTimeZone = updatePackage.TimeZone;

            Utilities.Profiler.Mark( "Settings Saved" );
        }

        /// <summary>
        /// Update the local page cache.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        /// <param name="layoutLookup">The layout lookup to be used when assigning Layout Ids.</param>
        /// <param name="pageLookup">The lookup to be populated with the (Key) Unique Id to the (Value) Id property for quick lookup reference.</param>
        private static void UpdatePages( UpdatePackage updatePackage, Dictionary<Guid, int> layoutLookup, Dictionary<Guid, int> pageLookup )
        {
            Models.LocalPageService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Pages");
            foreach ( var page in updatePackage.Pages )
            {
                // A page whose layout is not in the package is skipped. Its Guid then never enters
                // pageLookup, so its blocks, its child pages' parent link and its auth rules are
                // also affected.
                if ( !layoutLookup.ContainsKey( page.LayoutGuid ) )
                {
                    continue;
                }

                var localPage = new Models.LocalPage
                {
                    DisplayInNav = page.DisplayInNav,
                    DisplayInNavWhen = page.DisplayInNavWhen,
                    IconUrl = page.IconUrl,
                    Title = page.Title,
                    Guid = page.PageGuid,
                    Order = page.Order,
                    LavaEventHandler = page.LavaEventHandler,
                    AuthorizationRules = page.AuthorizationRules,
                    CssClasses = page.CssClasses,
                    CssStyles = page.CssStyles,
                    HideNavigationBar = page.HideNavigationBar,
                    ShowFullScreen = page.ShowFullScreen,
                    AutoRefresh = page.AutoRefresh,
                    PageType = page.PageType,
                    WebPageUrl = page.WebPageUrl,
                    LayoutId = layoutLookup[page.LayoutGuid]
                };

                if ( page.ParentPageGuid.HasValue )
                {
                    // The parent is looked up with the indexer, not ContainsKey. The parent page
                    // must therefore appear earlier in Pages and must not have been skipped,
                    // otherwise a KeyNotFoundException stops the update partway.
                    localPage.ParentPageId = pageLookup[page.ParentPageGuid.Value];
                }

                Models.LocalPageService.Save( localPage );

                // Later blocks, child pages and auth rules resolve this page through this entry.
                pageLookup.Add( localPage.Guid, localPage.Id );
            }

            Utilities.Profiler.Mark( "Saved Pages" );
        }

        /// <summary>
        /// Update the local block cache.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        /// <param name="pageLookup">The page lookup to be used when assigning Page Ids.</param>
        /// <param name="blockLookup">The lookup to be populated with the (Key) Unique Id to the (Value) Id property for quick lookup reference.</param>
        private static void UpdateBlocks( UpdatePackage updatePackage, Dictionary<Guid, int> pageLookup, Dictionary<Guid, int> blockLookup )
        {
            Models.LocalBlockService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Blocks");
            foreach ( var block in updatePackage.Blocks )
            {
                // Blocks on pages that were not saved are dropped, including pages skipped for a
                // missing layout.
                if ( !pageLookup.ContainsKey( block.PageGuid ) )
                {
                    continue;
                }

                // ConfigurationValues and AttributeValues are stored as JSON strings produced by
                // ToJson.
                var localBlock = new Models.LocalBlock
                {
                    Guid = block.BlockGuid,
                    Order = block.Order,
                    BlockTypeGuid = block.BlockTypeGuid,
                    RequiredVersion = block.RequiredVersion,
                    BlockType = block.BlockType,
                    RequiredAbiVersion = block.RequiredAbiVersion,
                    PageId = pageLookup[block.PageGuid],
                    Zone = block.Zone,
                    ConfigurationValues = block.ConfigurationValues.ToJson(),
                    AttributeValues = block.AttributeValues.ToJson(),
                    PreXaml = block.PreXaml,
                    PostXaml = block.PostXaml,
                    CssClasses = block.CssClasses,
                    CssStyles = block.CssStyles,
                    ShowOnPhone = block.ShowOnPhone,
                    ShowOnTablet = block.ShowOnTablet,
                    RequiresNetwork = block.RequiresNetwork,
                    NoNetworkContent = block.NoNetworkContent,
                    AuthorizationRules = block.AuthorizationRules
                };

                Models.LocalBlockService.Save( localBlock );

                // The block Ids recorded here are consumed only by UpdateAuthorizationRules.
                blockLookup.Add( localBlock.Guid, localBlock.Id );
            }

            Utilities.Profiler.Mark( "Saved Blocks" );
        }

        /// <summary>
        /// Update the authorization rules cache.
        /// </summary>
        /// <param name="updatePackage">The update package.</param>
        /// <param name="pageLookup">The page lookup used to determine the local database Id.</param>
        /// <param name="blockLookup">The block lookup used to determine the local database Id.</param>
        private static void UpdateAuthorizationRules( UpdatePackage updatePackage, Dictionary<Guid, int> pageLookup, Dictionary<Guid, int> blockLookup )
        {
            Models.LocalAuthService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Auth Rules");
            foreach ( var authRule in updatePackage.AuthenticationRules )
            {
                var localAuthRule = new Models.LocalAuth();

                localAuthRule.Guid = authRule.AuthGuid;
                localAuthRule.Action = authRule.Action;
                localAuthRule.AllowOrDeny = authRule.AllowOrDeny;
                localAuthRule.GroupGuid = authRule.GroupGuid;
                localAuthRule.EntityTypeId = authRule.EntityTypeId;

                // Only EntityTypeId 2 and 3 are resolved to a local Id, through the page and block
                // lookups respectively. Any other type id is saved without EntityId being
                // assigned.
                if ( authRule.EntityTypeId == 2 )
                {
                    // A rule whose page was not saved is dropped rather than stored with a
                    // dangling reference.
                    if ( !pageLookup.ContainsKey( authRule.EntityGuid ) )
                    {
                        continue;
                    }

                    localAuthRule.EntityId = pageLookup[authRule.EntityGuid];
                }
                else if ( authRule.EntityTypeId == 3 )
                {
                    // Same rule as for pages: a rule pointing at a block that was not saved is
                    // skipped.
                    if ( !blockLookup.ContainsKey( authRule.EntityGuid ) )
                    {
                        continue;
                    }

                    localAuthRule.EntityId = blockLookup[authRule.EntityGuid];
                }

                // Rules are saved one by one as they are built. Skipped rules never reach this
                // call.
                Models.LocalAuthService.Save( localAuthRule );
            }

            Utilities.Profiler.Mark( "Saved Auth Rules" );
        }

        /// <summary>
        /// Updates the local campus cache.
        /// </summary>
        /// <param name="updatePackage"></param>
        private static void UpdateCampuses( UpdatePackage updatePackage )
        {
            // Campuses need no lookup, so this step is independent of the page and block steps.
            Models.LocalCampusService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Campuses");

            foreach ( var campus in updatePackage.Campuses )
            {
                var localCampus = new Models.LocalCampus
                {
                    Guid = campus.Guid,
                    Name = campus.Name,
                    Latitude = campus.Latitude,
                    Longitude =campus.Longitude,
                    Street1 = campus.Street1,
                    City = campus.City,
                    State = campus.State,
                    PostalCode = campus.PostalCode,
                    TimeZone = campus.TimeZone,
                    IdKey = campus.Id
                };

                // The campus Id from the package is kept as IdKey, separate from the local row's
                // own key.
                Models.LocalCampusService.Save( localCampus );
            }

            Utilities.Profiler.Mark( "Saved Campuses" );
        }

        /// <summary>
        /// Updates the local defined value cache.
        /// </summary>
        /// <param name="updatePackage"></param>
        private static void UpdateDefinedValues( UpdatePackage updatePackage )
        {
            // Defined values are stored with a single SaveAll over a lazy projection. The Select
            // runs only as SaveAll enumerates it.
            Models.LocalDefinedValueService.DeleteAll();
            Utilities.Profiler.Mark("Deleted Defined Values");

            // Populate local defined values with all defined values from database
            Models.LocalDefinedValueService.SaveAll( updatePackage.DefinedValues.Select( a => new Models.LocalDefinedValue
            {
                Guid = a.Guid,
                DefinedTypeGuid = a.DefinedTypeGuid,
                Value = a.Value,
                Description = a.Description,
                Attributes = a.Attributes
            } ) );

            Utilities.Profiler.Mark("Saved Defined Values");
        }
    }
}
