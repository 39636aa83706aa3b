using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime;
using System.Runtime.Loader;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.StyleSheets;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Storage;

using Mopups.Services;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Constants;
using IxroVo.Enums;
using IxroVo.Lava;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.Security;
using IxroVo.UI;
using IxroVo.UI.Shells;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.ViewModels;
using Authorization = IxroVo.Security.Authorization;

namespace IxroVo
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class App : Application, IDisposable
    {
        #region Properties

        /// <summary>
        /// Command to execute when we are to display the admin interface.
        /// </summary>
        public ICommand ShowAdminInterfaceCommand => new AsyncCommand<Page>( ShowAdminInterface );

        #endregion

        #region Fields

        /// <summary>
        /// Contains information about when the app was last put to sleep.
        /// </summary>
        private DateTime _sleepDateTime;

        private Timer? _interactionsTimer;

        private readonly object _interactionsTimerLocker = new object();

        private bool _interactionTimerRunning;

        private bool _isAdminInterfaceVisible = false;

        /// <summary>
        /// True if we are currently processing a deep link.
        /// </summary>
        private bool _processingDeepLink = false;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {
            InitializeComponent();

            // This placeholder page is shown until the configuration is loaded;
            // InitializeMainPageAsync compares against it to decide whether to install the shell.
            MainPage = new ContentPage();

            // Registered in code after InitializeComponent so XAML and styles can reference the
            // converters by key.
            Resources.Add( "BindingValueConverter", new Utilities.BindingValueConverter() );
            Resources.Add( "BindingValueMultiConverter", new Utilities.BindingValueMultiConverter() );
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // The timer is set to null so a repeated Dispose does nothing.
            if ( _interactionsTimer != null )
            {
                _interactionsTimer.Dispose();
                _interactionsTimer = null;
            }
        }

        /// <summary>
        /// Called by the native push notification code when a push notification is about to
        /// be opened. This is responsible for processing push notifications and working with the
        /// navigation stack if required.
        /// </summary>
        /// <param name="data">The payload of the push notification data.</param>
        public void OpenedPushNotificationData( IDictionary<string, object> data )
        {
            //
            // First, let any push notification aware blocks (that are currently loaded) have
            // a chance to handle the push notification.
            //
            foreach ( var block in AppState.Current.GetDisplayedPages()
                .Where( p => p is RockPage )
                .Cast<RockPage>()
                .ToList()
                .SelectMany( p => p.PageContent.GetCurrentBlocks() )
                .Where( b => b is Blocks.IPushNotificationBlock )
                .Cast<Blocks.IPushNotificationBlock>()
                .ToList() )
            {
                // The first displayed block that reports it handled the notification ends all
                // processing here, so no opened interaction is recorded and no navigation happens
                // for that notification.
                if ( block.DidHandlePushNotificationOpened( data ) )
                {
                    return;
                }
            }

            //
            // Check if this was a communication and handle opened interaction.
            //
            if ( data.ContainsKey( "Rock-CommunicationId" ) && data.ContainsKey( "Rock-RecipientId" ) )
            {
                var communicationIdString = data["Rock-CommunicationId"].ToString();
                var recipientIdString = data["Rock-RecipientId"].ToString();

                var communicationId = communicationIdString.AsIntegerOrNull();
                var recipientId = recipientIdString.AsIntegerOrNull();

                // The opened interaction is recorded only when both ids parse as integers.
                if ( communicationId.HasValue && recipientId.HasValue )
                {
                    // Save an interaction that the push notification was opened.
                    LocalInteractionService.SaveCustomInteraction( new LocalInteraction
                    {
                        ChannelGuid = new Guid( "C88A187F-0343-4E7C-AF3F-79A8989DFA65" ),
                        ComponentEntityId = communicationId,
                        ComponentName = $"Communication #{communicationId}",
                        Operation = "Opened",
                        EntityId = recipientId
                    } );
                }
            }

            //
            // Determine what page we should navigate to, if any.
            //
            if ( data.ContainsKey( "Rock-PageGuid" ) )
            {
                var pageGuid = data["Rock-PageGuid"].ToString().AsGuid();
                Dictionary<string, string> queryStringParams = null;

                if ( data.ContainsKey( "Rock-QueryString" ) )
                {
                    queryStringParams = data["Rock-QueryString"].ToString().QuerystringToParms();
                }

                // Navigation is dispatched to the UI thread because this method is called from
                // native notification code.
                Dispatcher.Dispatch( async () =>
                {
                    // Wait a few milliseconds before triggering the navigation. This appears to
                    // stabilize the flow through the native notification handlers that know
                    // nothing about MAUI.
                    await Task.Delay( 250 );

                    await AppState.Current.NavigateToPage( AppState.Current.GetCurrentPage(), pageGuid, NavigateMode.Push, queryStringParams );
                } );
            }
            else if ( data.ContainsKey( "Rock-InteractiveExperienceOccurrenceKey" ) )
            {
                // Check if we have a configured interactive experience settings page.
                var interactiveExperiencePageGuid = LocalSettingService.GetCurrentSettings().InteractiveExperiencePageGuid;
                // With no interactive experience page configured the notification is ignored.
                if ( !interactiveExperiencePageGuid.HasValue )
                {
                    return;
                }

                var queryStringParams = new Dictionary<string, string>
                {
                    ["InteractiveExperienceOccurrenceKey"] = data["Rock-InteractiveExperienceOccurrenceKey"].ToString()
                };

                AppState.Current.NavigateToPage( AppState.Current.GetCurrentPage(), interactiveExperiencePageGuid.Value, NavigateMode.Push, queryStringParams );
            }
            else if ( data.ContainsKey( "Rock-SmsConversationKey" ) && data.ContainsKey( "Rock-SmsConversationPhoneNumberGuid" ) && data.ContainsKey( "Rock-SmsConversationPersonGuid" ) )
            {
                // Check if we have a configured SMS conversations page.
                var smsConversationsPageGuid = LocalSettingService.GetCurrentSettings().SmsConversationPageGuid;
                if ( !smsConversationsPageGuid.HasValue )
                {
                    return;
                }

                var phoneNumberGuid = data["Rock-SmsConversationPhoneNumberGuid"].ToString().AsGuidOrNull();
                var personGuid = data["Rock-SmsConversationPersonGuid"].ToString().AsGuidOrNull();

                // Both GUIDs must parse, or no navigation takes place.
                if ( !phoneNumberGuid.HasValue || !personGuid.HasValue )
                {
                    return;
                }

                var queryStringParams = new Dictionary<string, string>
                {
                    ["PhoneNumberGuid"] = phoneNumberGuid.ToString(),
                    ["PersonGuid"] = personGuid.ToString()
                };

                AppState.Current.NavigateToPage( AppState.Current.GetCurrentPage(), smsConversationsPageGuid.Value, NavigateMode.Push, queryStringParams );
            }
        }

        /// <summary>
        /// Called when we should determine if the push notification should be hidden. This is
        /// typically determined by the mobile page display in the foreground.
        /// </summary>
        /// <returns><c>true</c> if the push notification should be displayed; otherwise <c>false</c> if it should be hidden.</returns>
        public bool ShouldDisplayNotification( IDictionary<string, object> data )
        {
            // If any block wants to hide the push notification then return false as we should
            // not display the notification.
            return !AppState.Current.GetDisplayedPages()
                .Where( p => p is RockPage )
                .Cast<RockPage>()
                .ToList()
                .SelectMany( p => p.PageContent.GetCurrentBlocks() )
                .Where( b => b is Blocks.IPushNotificationBlock )
                .Cast<Blocks.IPushNotificationBlock>()
                .ToList()
                .Any( b => b.ShouldHidePushNotification( data ) );
        }

        /// <summary>
        /// Called by the native push notification code when a new device token has been
        /// retrieved or updated. This tells Rock any time the token changes.
        /// </summary>
        /// <param name="token">The new token.</param>
        /// <param name="forceUpdate">If true then the token will be forced to be sent to the Rock server.</param>
        public void UpdatePushNotificationToken( string token, bool forceUpdate = false )
        {
            // The token is sent only when it differs from the stored one, unless forceUpdate asks
            // for a resend of an unchanged token.
            if ( Preferences.Get( PreferenceKeys.CurrentPushToken, string.Empty, PreferenceKeys.SharedName ) != token || forceUpdate )
            {
                // Token changed, tell Rock.
                Preferences.Set( PreferenceKeys.CurrentPushToken, token, PreferenceKeys.SharedName );

                _ = ApplicationApi.UpdatePushNotificationToken();
            }
        }

        /// <summary>
        /// Called to show the admin interface, if appropriate.
        /// </summary>
        /// <param name="currentPage">The page that is currently displayed.</param>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task ShowAdminInterface( Page currentPage )
        {
            // The popup is allowed when exceptions are shown, and always in the official app.
            var canShowForCurrentPage = AppState.Current.ShowExceptions;

            // Official app user is always authorized, allows for admin interface on live app for prepublishing.
            if ( PlatformUtils.IsOfficialRockApp() )
            {
                canShowForCurrentPage = true;
            }

            // This prevents stacking a second popup while one is open; the flag is reset by the
            // Disappearing handler below.
            if ( !canShowForCurrentPage || _isAdminInterfaceVisible )
            {
                return;
            }

            // The tools need a Rock shell as the main page, so nothing is shown during startup
            // before one is installed.
            if ( !( MainPage is IRockShell ) )
            {
                return;
            }

            var tableLayout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var row = 0;

            if (AppConfig.IsDemoMode)
            {
                tableLayout.Add( new Button
                {
                    Text = "App Switcher",
                    Command = new AsyncCommand( async () =>
                    {
                        // The popup is dismissed before switching servers so it doesn't stay over
                        // the new app.
                        await MopupService.Instance.PopAsync();

                        AppState.Current.ChangeServerCommand?.Execute( null );
                    } )
                }.AddCssClass( "btn btn-primary" ), 0, row++ );
            }

            // Each row is added at the next row index, so the optional rows above and below don't
            // leave gaps.
            tableLayout.Add( new ApplicationInfo(), 0, row++ );

            tableLayout.Add( new Label
            {
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { Text = "Used Memory", FontAttributes = FontAttributes.Bold },
                        new Span { Text = $": {GC.GetTotalMemory( true ):n0} bytes" }
                    }
                }
            }, 0, row++ );

            // Extend view to present
            if ( currentPage is RockPage rockPage && rockPage.PageContent.BindingContext is PageViewModel pageViewModel )
            {
                tableLayout.Add( new Label
                {
                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = "Requests", FontAttributes = FontAttributes.Bold },
                            new Span { Text = $": {pageViewModel.ApiRequests}\n" },
                            new Span { Text = "Sent", FontAttributes = FontAttributes.Bold },
                            new Span { Text = $": {pageViewModel.BytesSent:n0} bytes\n" },
                            new Span { Text = "Received", FontAttributes = FontAttributes.Bold },
                            new Span { Text = $": {pageViewModel.BytesReceived:n0} bytes" }
                        }
                    }
                }, 0, row++ );
            }

            var page = new PopupPage
            {
                Content = tableLayout,
                Title = "Tools",
                Anchor = PopupPageAnchor.Center,
                Animation = new UI.Views.PopupPage.MoveAnimation()
            }
            .AddCssClass( "admin-interface" );

            page.Disappearing += ( sender, args ) =>
            {
                _isAdminInterfaceVisible = false;
            };

            // The flag is set before the push so a second tap during the animation is rejected.
            _isAdminInterfaceVisible = true;
            await MopupService.Instance.PushAsync( page );
        }

        /// <summary>
        /// Handles the Tick event of the _interactionsTimer control to check if we have any
        /// interactions that need to be uploaded.
        /// </summary>
        private void OnInteractionsTimer( object state )
        {
            DrainInteractionQueue();
        }

        /// <summary>
        /// Drains the interaction queue by potentially uploading a block of queued interactions.
        /// </summary>
        public void DrainInteractionQueue()
        {
            // The lock makes sure only one upload runs at a time, whether it was started by the
            // timer or by an outside caller; a call that arrives during an upload returns without
            // queuing anything.
            lock ( _interactionsTimerLocker )
            {
                if ( _interactionTimerRunning )
                {
                    return;
                }

                _interactionTimerRunning = true;
            }

            // The upload runs on a background task so timer callbacks and UI callers never block
            // on network work.
            _ = Task.Run( async () =>
            {
                await ApplicationApi.UploadPastInteractions();
            } ).ContinueWith( t =>
            {
                // The continuation runs whether the upload succeeded or threw, so the running flag
                // is always cleared and the next tick can retry.
                lock ( _interactionsTimerLocker )
                {
                    _interactionTimerRunning = false;
                }

                _ = t.IsFaulted;
            } );
        }

        protected override void OnSleep()
        {
            _sleepDateTime = DateTime.Now;
        }

        protected override void OnStart()
        {
            base.OnStart();

            _ = Task.Run( UpdateApplicationBadgeCountAsync );
        }

        protected override void OnResume()
        {
            // _sleepDateTime stays at DateTime.MinValue if the app never slept, which counts as
            // more than 60 minutes. After 60 minutes or more only the package check runs; the new
            // session and badge refresh apply only between 15 and 60 minutes.
            if ( DateTime.Now.Subtract( _sleepDateTime ).TotalMinutes >= 60 )
            {
                _ = Task.Run( CheckForNewPackage );
            }
            else if ( DateTime.Now.Subtract( _sleepDateTime ).TotalMinutes >= 15 )
            {
                AppState.Current.SessionGuid = Guid.NewGuid();

                _ = Task.Run( UpdateApplicationBadgeCountAsync );
            }

            // Auto-refresh the page. A lot of users will be expecting this behavior.
            if ( AppState.Current.GetCurrentPage() is RockPage rockPage )
            {
                // Only pages that opt in with AutoRefresh are reloaded on every resume, however
                // short the sleep was.
                if ( rockPage.PageContent.LocalPage.AutoRefresh )
                {
                    rockPage.PageContent.ReloadPage();
                }
            }
        }

        /// <summary>
        /// This is called by the native platform code to tell us that the system font scale
        /// has changed.
        /// </summary>
        public void SendSystemFontScaleChanged()
        {
            MainThread.BeginInvokeOnMainThread( () =>
            {
                UpdateCssStyles();
            } );
        }

        /// <summary>
        /// This is called by the native code once our application and har been fully initialized.
        /// At this point we should unload our launch screen and show the initial page.
        /// </summary>
        /// <returns>A task that indicates when the operation has completed.</returns>
        public async Task LoadApplicationConfigurationAsync()
        {
            AppState.Current.SessionGuid = Guid.NewGuid();

            // A due time of 0 runs the first upload right away, then every 60000 ms (one minute).
            // The timer is created before the settings are loaded, so uploads can start during
            // startup.
            _interactionsTimer = new Timer( OnInteractionsTimer, null, 0, 60000 );

            // Get the initial app settings from the device cache.
            Profiler.Mark( "Get Current Settings" );
            var application = LocalSettingService.GetCurrentSettings();
            Profiler.Mark( "Current Settings Loaded" );

            CustomCss.Initialize();

            // Apply the CSS on the main thread.
            await MainThread.InvokeOnMainThreadAsync( () => UpdateCssStyles() );

            // Reset the platform app appeareance. This will not apply the changes until
            // the new page is properly shown.
            await MainThread.InvokeOnMainThreadAsync( () =>
            {
                PlatformUtils.Current.Reset();
            } );

            var rootPageGuid = LocalPageService.GetHomepage().Guid;
            var waitForPage = false;

            // Look for a homepage routing logic. This allows Lava to select the homepage since
            // we can't show the login page until we validate their authentication anyway.
            if ( application.HomepageRoutingLogic.IsNotNullOrWhiteSpace() )
            {
                var mergeFields = LavaHelper.GetCommonMergeFields();
                var pageGuidText = application.HomepageRoutingLogic.ResolveMergeFields( mergeFields ).Trim();

                // Make sure the result is a Guid and matches a page in our local database.
                var pageGuid = pageGuidText.AsGuidOrNull();

                if ( pageGuid.HasValue && LocalPageService.Get( pageGuid.Value ) != null )
                {
                    rootPageGuid = pageGuid.Value;
                    // Waiting for the page to become ready is requested only when routing logic
                    // chose the page.
                    waitForPage = true;
                }
            }

            await MainThread.InvokeOnMainThreadAsync( async () =>
            {
                await InitializeMainPageAsync( rootPageGuid, waitForReady: waitForPage );
            } );

            Profiler.Mark( "Registered Initial Page" );
        }

        /// <summary>
        /// Initializes the main page with the given page GUID as the root item.
        /// </summary>
        /// <param name="rootPageGuid">The page unique identifier.</param>
        /// <param name="queryStringParameters">The query string parameters to be passed to the root page.</param>
        /// <param name="waitForReady">If <c>true</c> then the root page processing will be blocked awaiting the root page to be marked as ready.</param>
        public async Task InitializeMainPageAsync( Guid rootPageGuid, Dictionary<string, string> queryStringParameters = null, bool waitForReady = false )
        {
            // Get the current page on the device that we should show.
            var currentPage = LocalPageService.Get( rootPageGuid );

            // If the page is unknown locally, the current main page is left as it is.
            if ( currentPage == null )
            {
                return;
            }

            var oldMainPage = MainPage;
            IRockShell shell = null;

            // Check if the page wants to be displayed full screen, if so
            // then show it full screen and return before anything else happens.
            if ( currentPage.ShowFullScreen && !( MainPage is UI.Shells.FullscreenPageShell ) )
            {
                shell = new UI.Shells.FullscreenPageShell();
            }
            else
            {
                // Our application was built with a non-Shell type since it has
                // extra state tracking. Now we are going to build up a MAUI Shell
                // type that mimics what the Communication app is doing.
                switch ( LocalSettingService.GetCurrentSettings().ApplicationType )
                {
                    case ShellType.Flyout:
                        shell = new UI.Shells.FlyoutShell();
                        break;

                    case ShellType.Tabbed:
                        shell = new UI.Shells.TabbedShell();
                        break;

                    case ShellType.Blank:
                        shell = new UI.Shells.BlankShell();
                        break;

                    default:
                        break;
                }
            }

            if ( shell != null )
            {
                await shell.SetRootPageAsync( rootPageGuid, queryStringParameters, waitForReady );
            }

            // SetRootPageAsync may already have replaced MainPage; it is assigned here only when
            // it is still null or unchanged.
            if ( MainPage == null || MainPage == oldMainPage )
            {
                MainPage = ( Page ) shell;
            }
        }

        /// <summary>
        /// Updates the CSS styles from their current loaded settings values.
        /// </summary>
        private void UpdateCssStyles()
        {
            Profiler.Mark( "Adding CSS to Resources" );

            var currentSettings = LocalSettingService.GetCurrentSettings();
            var systemFontScale = PlatformUtils.Current.SystemFontScale;

            // Remove existing style sheets
            var resStyleSheets = ( List<StyleSheet> ) Utilities.ReflectionHelper.ResourceDictionary.StyleSheets.GetValue( Resources );
            // The stylesheet list is cleared through reflection because this method runs again
            // when the font scale changes, and stylesheets would otherwise stack on top of earlier
            // ones.
            if ( resStyleSheets != null )
            {
                resStyleSheets.Clear();
            }
           
            // Add CSS from the server if there is any.
            if ( currentSettings.CssStyles != null )
            {
                var cssStyles = currentSettings.CssStyles;

                //
                // Find existing control CSS styles. Either search for the explicit
                // delimiter or search for the previous control comment.
                //
                var cssInsertIndex = cssStyles.IndexOf( "/* MobileInsertMark" );
                if ( cssInsertIndex < 0 )
                {
                    cssInsertIndex = cssStyles.LastIndexOf( "/*\r\n    Control CSS" );
                    if ( cssInsertIndex < 0 )
                    {
                        cssInsertIndex = 0;
                    }
                }

                // Load default control styles.
                var controlCss = string.Empty;

                // Only use default styles if user changed this option as well as for legacy versions of web side component.
                if ( currentSettings.UseStandardStyles || AppState.Current.RockServerVersion < VersionIdentifiers.MOBILE_STYLE_REWORK_VERSION )
                {
                    controlCss = GetDefaultControlStyles();
                }

                // Apply special flags for specific app versions
                if ( ApplicationDetails.UseLegacyStyleMode() )
                {
                    controlCss += GetLegacyControlStyles();
                }

                // Insert control CSS.
                cssStyles = cssStyles.Insert( cssInsertIndex, controlCss );

                //
                // The ?shell-font-scale( 24 ) construct allows CSS to specify font-size,
                // paddings, and sizes that are affected by the system font scale.
                //
                cssStyles = Regex.Replace( cssStyles, @"\?shell-font-scale\( *([0-9]+(\.[0-9]+)?) *\)", m =>
                {
                    var size = m.Groups[1].Value.AsDoubleOrNull();

                    if ( !size.HasValue )
                    {
                        // If the number can't be parsed it is emitted unscaled instead of breaking
                        // the stylesheet.
                        return m.Groups[1].Value;
                    }

                    return Math.Round( size.Value * systemFontScale, 2 ).ToString();
                } );

                //
                // Fixup CSS that is incorrect.
                //
                cssStyles = cssStyles
                    .Replace( "font-style: normal", "font-style: initial" )
                    .Replace( "-xf-", "-maui-" );

                // Now add it to the application resources.
                using ( var sr = new StringReader( cssStyles ) )
                {
                    try
                    {
                        // Malformed server CSS is dropped in full, leaving only the default CSS
                        // added below.
                        Resources.Add( StyleSheet.FromReader( sr ) );
                    }
                    catch ( System.Exception )
                    {
                        // This can be considered a non-fatal error, just continue.
                    }
                }
            }

            //
            // Now add some extra default CSS.
            //
            var defaultCss = string.Empty;

            if ( AppState.Current.AppearanceSettings.BarBackgroundColor.IsNotNullOrWhiteSpace() )
            {
                defaultCss += $@".navigation-bar {{
    -maui-bar-background-color: {AppState.Current.AppearanceSettings.BarBackgroundColor};
    -rock-navbar-enable-transparency: {AppState.Current.AppearanceSettings.IOSEnableNavbarTransparency};
}}
";
            }

            if ( AppState.Current.AppearanceSettings.MenuButtonColor.IsNotNullOrWhiteSpace() )
            {
                defaultCss += $@".navigation-bar {{
    -xf-bar-text-color: {AppState.Current.AppearanceSettings.MenuButtonColor};
}}
";
            }

            if ( AppState.Current.AppearanceSettings.IOSNavbarBlurStyle != IOSBlurStyle.None )
            {
                defaultCss += $@".navigation-bar {{
    -rock-ios-navbar-blur: {AppState.Current.AppearanceSettings.IOSNavbarBlurStyle}  
}}
";
            }

            // Add RockMediaPlayer flag for pop-up modal casting
            defaultCss += @"RockMediaPlayer {
    -rock-media-player-css-ready: ready;
}
";

            defaultCss = defaultCss
                .Replace( "font-style: normal", "font-style: initial" )
                .Replace( "-xf-", "-maui-" );

            // This check always passes because the media player block above is always appended.
            if ( defaultCss.IsNotNullOrWhiteSpace() )
            {
                using ( var sr = new StringReader( defaultCss ) )
                {
                    // Unlike the server CSS, this sheet is added outside a try, so a parse error
                    // here propagates to the caller.
                    Resources.Add( StyleSheet.FromReader( sr ) );
                }
            }

            if ( MainPage != null )
            {
                // Pages already on screen don't pick up changed resources by themselves, so they
                // are told to reload their styles.
                MainPage.ReloadCssStyles();
            }

            Profiler.Mark( "Added CSS to Resources" );
        }

        /// <summary>
        /// Reads the default-styles.txt file from the embedded resource folder.
        /// </summary>
        /// <returns>The contents of the file.</returns>
        private string GetDefaultControlStyles()
        {
            using ( var sr = new StreamReader( this.GetType().Assembly.GetManifestResourceStream( "IxroVo.Resources.default-styles.txt" ), true ) )
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the legacy-styles.txt file from the embedded resource folder.
        /// </summary>
        /// <returns>The contents of the file.</returns>
        private string GetLegacyControlStyles()
        {
            using ( var sr = new StreamReader( this.GetType().Assembly.GetManifestResourceStream( "IxroVo.Resources.legacy-styles.txt" ), true ) )
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Checks the server for the current mobile package. If a new package is
        /// available it will force a reload of the application.
        /// </summary>
        private async Task CheckForNewPackage()
        {
            var launchPacket = await ApplicationApi.GetLaunchPacket();

            if ( launchPacket == null )
            {
                return;
            }

            var currentPackageVersionId = LocalSettingService.GetCurrentSettings().VersionId;

            // A reload is triggered only when the server has a newer version id than the cached
            // settings.
            if ( currentPackageVersionId < launchPacket.LatestVersionId )
            {
                // The reload command runs on the main thread because this method runs on a
                // background task.
                MainThread.BeginInvokeOnMainThread( () =>
                {
                    AppState.Current.ReloadApplicationCommand?.Execute( null );
                } );
            }
        }


        /// <summary>
        /// Determine if a URI is meant to be an internal deep link and
        /// should be ignored by the OnAppLinkRequestReceived() event.
        /// </summary>
        /// <param name="uri">Uri to check against the mobile application's bundle identifier</param>
        /// <param name="bundleIdOrPackageName">The mobile application's bundle identifier</param>
        /// <returns>Whether this URI is meant to be an internal deep link or not</returns>
        private bool IsInternalUri( Uri uri, string bundleIdOrPackageName )
        {
            var scheme = uri.Scheme.ToLower();

            // Ignore non-special deep links (app-specific to invoke browser link authentication)
            if ( bundleIdOrPackageName.IsNotNullOrWhiteSpace() && scheme.StartsWith( bundleIdOrPackageName.ToLower() ) )
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc/>
        protected override async void OnAppLinkRequestReceived( Uri uri )
        {
            // This handler is async void, so nothing awaits it; the flag drops any link that
            // arrives while one is still being awaited. Every return path below must reset it, or
            // all later links are ignored.
            if ( _processingDeepLink )
            {
                return;
            }

            _processingDeepLink = true;

            var path = uri.AbsolutePath;
            var platformUtils = PlatformUtils.Current;

            // Links whose scheme starts with the app's own bundle id or package name are left for
            // other handlers, such as browser-based authentication callbacks.
            if ( IsInternalUri( uri, platformUtils?.BundleIdOrPackageName ) )
            {
                _processingDeepLink = false;
                return;
            }

            var (route, routeParameters) = FindRouteWithParams( path );
            var parameters = new Dictionary<string, string>();

            var queryString = uri.Query;

            if ( queryString.IsNotNullOrWhiteSpace() )
            {
                // Remove ? from querystring then parse it
                queryString = queryString.Remove( 0, 1 );
                parameters = queryString.QuerystringToParms();
            }

            // For now, passing repeat query params will override those passed in the uri
            routeParameters.ToList().ForEach( p => parameters.AddOrIgnore( p.Key, p.Value ) );

            var currentPage = AppState.Current.GetCurrentPage();

            if ( route == null )
            {
                await AppState.Current.NavigateToHomepageAsync( currentPage );
                await new ShowToastCommand().ExecuteAsync( new ShowToastParameters
                {
                    Text = "Unable to find the page specified."
                } );

                _processingDeepLink = false;
                return;
            }

            var mobilePage = LocalPageService.Get( route.MobilePageGuid );

            // A short delay before navigating, like the one used for push notifications, so the
            // native link handling can settle first.
            await Task.Delay( 250 );

            // Check if user is authorized for page before navigating
            if ( mobilePage != null && !Authorization.IsAuthorized( mobilePage.AuthorizationRules ) )
            {
                // if user is anonymous, redirect to login page
                var currentSettings = LocalSettingService.GetCurrentSettings();
                if ( AppState.Current.CurrentPerson == null )
                {
                    if ( currentSettings.LoginPageGuid.HasValue )
                    {
                        parameters.Add( "ReturnPage", route.MobilePageGuid.ToString() );
                        await AppState.Current.NavigateToPage( currentPage, currentSettings.LoginPageGuid.Value, NavigateMode.Show, parameters );
                    }
                }
            }
            else
            {
                await AppState.Current.NavigateToPage( currentPage, route.MobilePageGuid, NavigateMode.Show, parameters );
            }

            _processingDeepLink = false;
            base.OnAppLinkRequestReceived( uri );
        }

        /// <summary>
        /// Finds a matching Deep Link route and returns its parameters
        /// </summary>
        /// <param name="path">Uri path, excluding anything before the path</param>
        /// <returns>A DeepLinkRoute and its route parameters, if found</returns>
        public (DeepLinkRoute route, Dictionary<string, string> bundle) FindRouteWithParams( string path )
        {
            var parameters = new Dictionary<string, string>();
            var routes = AppState.Current.DeepLinkSettings.DeepLinkRoutes;

            for ( int i = 0; i < routes.Count(); i++ )
            {
                var route = routes[i];

                var routeItems = route.Route.Split( '/' ).ToList();
                var pathFragments = path.Split( '/' ).ToList();

                // Remove first two items as they are empty string and app name respectively
                pathFragments.RemoveAt( 0 );
                pathFragments.RemoveAt( 0 );

                // Routes are matched segment for segment, so a route and a path with different
                // segment counts can never match.
                if ( routeItems.Count() != pathFragments.Count() )
                {
                    continue;
                }

                // Compare route to supplied path and put route variables in bundle
                for ( int x = 0; x <= routeItems.Count(); x++ )
                {
                    // Path and route component both matched, continue (Handles odd scenarios where route is only parameters)
                    if ( x == routeItems.Count() )
                    {
                        return ( route, parameters );
                    }

                    var routeItem = routeItems[x];
                    var fragment = pathFragments[x];

                    // Route variable, add to bundle
                    if ( routeItem.StartsWith( "{" ) && routeItem.EndsWith( "}" ) )
                    {
                        var key = routeItem.Trim( '{', '}' );
                        // Add throws on a duplicate key, so one route must not repeat a variable
                        // name.
                        parameters.Add( key, fragment );
                        continue;
                    }

                    // Fragment doesn't match route, move to next
                    if ( routeItem != fragment )
                    {
                        // Values captured from a partial match are cleared so they don't carry
                        // over into the next route's parameters.
                        parameters.Clear();
                        break;
                    }
                }
            }

            // An empty dictionary rather than null is returned, so callers can enumerate the
            // parameters without a null check.
            return ( null, new Dictionary<string, string>() );
        }

        /// <summary>
        /// Updates the application badge count based on the unread messages value from the server.
        /// </summary>
        /// <returns>A task that indicates when the operation has completed.</returns>
        private async Task UpdateApplicationBadgeCountAsync()
        {
            // Badge count update was added in 15.0.
            if ( AppState.Current.RockServerVersion < new System.Version( 1, 15, 0, 12 ) )
            {
                return;
            }

            // If we aren't authenticated then we don't need to do any work and asking the server will just fail.
            if ( AppState.Current.CurrentPerson == null )
            {
                return;
            }

            try
            {
                var client = ApplicationApi.GetClient();
                var request = new RestSharp.RestRequest( "NotificationMessages/MyMessages/BadgeCount" );

                request.AddQueryParameter( "siteId", AppState.Current.AppId.ToString() );

                var response = await client.ExecuteAsync<int>( request );

                // Failed responses and exceptions leave the current badge unchanged.
                if ( response.IsSuccessful )
                {
                    var platformUtilities = PlatformUtils.Current;
                    platformUtilities.UpdateApplicationBadgeCount( response.Data );
                }
            }
            catch
            {
                // Ignore all exceptions.
            }
        }

        /// <summary>
        /// The keys used to store values in the device preferences.
        /// </summary>
        public static class PreferenceKeys
        {
            public const string SharedName = "RockShell";

            public const string CurrentPushToken = "CurrentPushToken";

            public const string NextPushTokenUpdate = "NextPushTokenUpdate";
        }
    }
}
