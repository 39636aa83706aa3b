using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

using Newtonsoft.Json;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.ViewModel;
using IxroVo.Cache;
using IxroVo.Cms;
using IxroVo.Enums;
using IxroVo.Models;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Shells;
using IxroVo.Utilities;
using IxroVo.Utilities.Dynamic;
using Rock.RealTime.Client;

namespace IxroVo
{
    /// <summary>
    /// The global application state.
    /// </summary>
    public class AppState : INotifyPropertyChanged, IServiceProvider, IDisposable
    {
        #region Constants

        /// <summary>
        /// The mobile application value key that tracks whether push notifications
        /// have been requested.
        /// </summary>
        public const string AppValuePushNotificationHasBeenRequested = "core_PushNotificationHasBeenRequested";

        /// <summary>
        /// The mobile application value key that tracks whether notifications are enabled.
        /// </summary>
        public const string AppValueNotificationsAreEnabled = "core_NotificationsAreEnabled";

        #endregion

        #region Fields

        /// <summary>
        /// Holds the weak event manager instance.
        /// </summary>
        private readonly Microsoft.Maui.WeakEventManager _weakEventManager = new Microsoft.Maui.WeakEventManager();

        private Guid _sessionGuid;

        private LocalPerson _currentPerson;

        private Guid? _personalDeviceGuid;

        private Version _rockServerVersion;

        private string _organizationTimeZone;

        private TimeZoneInfo _organizationTimeZoneInfo;

        private ICollection<MobilePhoneFormat> _phoneFormats;

        private AppearanceSettings _appearanceSettings;

        private DeepLinkSettings _deepLinkSettings;

        private IEnumerable<LocalContext> _currentContexts;

        private bool _showExceptions;

        private IReadOnlyDictionary<string, string> _colorPalette = null;

        private ApplicationDetails _applicationDetails = null;

        private IReadOnlyList<CountryDefinedValue> _countryDefinedValues = null;

        private readonly IDictionary<Type, Lazy<object>> _services;

        private readonly RealTimeEngineManager _realTimeEngineManager;

        private bool _disposedValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the current application state for this app.
        /// </summary>
        /// <value>
        /// The current application state for this app.
        /// </value>
        public static AppState Current { get; set; }

        /// <summary>
        /// Occurs when a property of this instance has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _weakEventManager.AddEventHandler( value );
            remove => _weakEventManager.RemoveEventHandler( value );
        }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <value>The application identifier.</value>
        public int AppId { get; }

        /// <summary>
        /// Gets the URL of the API. <strong>This value shoud only be used when performing
        /// a REST call to the Rock Server.</strong>
        /// </summary>
        /// <value>
        /// The URL of the API.
        /// </value>
        public string ApiUrl { get; private set; }

        /// <summary>
        /// Gets the base URL of the Rock server (without the /api portion).
        /// </summary>
        public string BaseUrl => new Uri( ApiUrl ).GetLeftPart( UriPartial.Authority );

        /// <summary>
        /// Gets the API key.
        /// </summary>
        /// <value>The API key.</value>
        public string ApiKey { get; }

        /// <summary>
        /// Gets or sets the session unique identifier for the application.
        /// </summary>
        /// <value>
        /// The session unique identifier.
        /// </value>
        public Guid SessionGuid
        {
            get => _sessionGuid;
            set
            {
                _sessionGuid = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the current person.
        /// </summary>
        /// <value>The current person.</value>
        public LocalPerson CurrentPerson
        {
            get
            {
                //
                // Lazy load this value.
                //
                if ( _currentPerson == null )
                {
                    // Only non-null results are cached. With no stored person, every read queries
                    // storage again.
                    _currentPerson = LocalPersonService.GetCurrentPerson();
                }

                return _currentPerson;
            }
            private set
            {
                // Compare tokens before assigning, so a change of person that keeps the same token
                // (or null to null) does not drop the live connection.
                var authTokenChanged = _currentPerson?.AuthToken != value?.AuthToken;

                _currentPerson = value;

                // If the auth token changed, reset the realtime connection to use
                // the new token.
                if ( authTokenChanged )
                {
                    // The manager's PrepareEngine handler reads CurrentPerson, so the field must
                    // already hold the new person before the reset runs.
                    _realTimeEngineManager.ResetRealTimeConnection();
                }

                OnPropertyChanged();
                // The photo URL is derived from the person, so bindings to it must be told too
                // whenever the person is replaced.
                OnPropertyChanged( nameof( CurrentPersonPhotoUrl ) );
            }
        }

        /// <summary>
        /// Gets the current person's photo URL, if non-null it will also update the CurrentPerson object.
        /// </summary>
        public string CurrentPersonPhotoUrl
        {
            get => CurrentPerson?.PhotoUrl;
            set
            {
                if ( CurrentPerson != null && CurrentPerson.PhotoUrl != value )
                {
                    CurrentPerson.PhotoUrl = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the description of the device this application is running on.
        /// </summary>
        /// <value>
        /// The device data.
        /// </value>
        public DeviceData DeviceData { get; private set; }

        /// <summary>
        /// Gets or sets the unique identifier that identifies this device when used in
        /// association with a person.
        /// </summary>
        public Guid? PersonalDeviceGuid
        {
            get
            {
                if ( _personalDeviceGuid == null )
                {
                    // Null results are not cached, so settings are read again on each access until
                    // a Guid exists.
                    _personalDeviceGuid = LocalSettingService.GetCurrentSettings()?.PersonalDeviceGuid;
                }

                return _personalDeviceGuid;
            }
            set
            {
                _personalDeviceGuid = value;

                // When no settings are stored yet, a new record is created so the value can still
                // be persisted.
                var settings = LocalSettingService.GetCurrentSettings() ?? new LocalSetting();
                if ( settings.PersonalDeviceGuid != value )
                {
                    settings.PersonalDeviceGuid = value;
                    LocalSettingService.Save( settings );
                }
            }
        }

        /// <summary>
        /// Gets or sets the Rock Server version.
        /// </summary>
        /// <value>
        /// The Rock Server version.
        /// </value>
        public Version RockServerVersion
        {
            get
            {
                if ( _rockServerVersion == null )
                {
                    // When no version was stored, or the stored text is unparsable, it falls back
                    // to 1.12.0.0. That is below the 1.14 realtime threshold, so realtime stays
                    // off.
                    if ( !Version.TryParse( LocalSettingService.GetCurrentSettings()?.RockServerVersion, out var rockServerVersion ) )
                    {
                        rockServerVersion = new Version( 1, 12, 0, 0 );
                    }

                    _rockServerVersion = rockServerVersion;
                }

                return _rockServerVersion;
            }
            set
            {
                _rockServerVersion = value;

                var settings = LocalSettingService.GetCurrentSettings() ?? new LocalSetting();
                // A null value clears only the in-memory cache and is never persisted. The next
                // read then reloads the stored value or the fallback.
                if ( value != null && settings.RockServerVersion != value.ToString() )
                {
                    settings.RockServerVersion = value.ToString();
                    LocalSettingService.Save( settings );
                }
            }
        }

        /// <summary>
        /// Gets or sets the organization time zone.
        /// </summary>
        /// <value>The organization time zone.</value>
        public string OrganizationTimeZone
        {
            get
            {
                // A null or whitespace cache is read again from settings on every access until it
                // holds a non-blank value.
                if ( _organizationTimeZone.IsNullOrWhiteSpace() )
                {
                    _organizationTimeZone = LocalSettingService.GetCurrentSettings().OrganizationTimeZone;
                }

                return _organizationTimeZone;
            }
            set
            {
                _organizationTimeZone = value;
                // Drop the cached TimeZoneInfo so it is looked up again from the new id on next
                // read.
                _organizationTimeZoneInfo = null;

                var settings = LocalSettingService.GetCurrentSettings() ?? new LocalSetting();
                if ( settings.OrganizationTimeZone != value )
                {
                    settings.OrganizationTimeZone = value;
                    LocalSettingService.Save( settings );
                }
            }
        }

        /// <summary>
        /// Gets the organization time zone information.
        /// </summary>
        /// <value>The organization time zone information.</value>
        public TimeZoneInfo OrganizationTimeZoneInfo
        {
            get
            {
                if ( _organizationTimeZoneInfo == null )
                {
                    // An unknown, null or empty id makes FindSystemTimeZoneById throw, so the
                    // device's local zone is used instead.
                    try
                    {
                        _organizationTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById( OrganizationTimeZone );
                    }
                    catch
                    {
                        _organizationTimeZoneInfo = TimeZoneInfo.Local;
                    }
                }

                return _organizationTimeZoneInfo;
            }
        }

        /// <summary>
        /// Gets or sets the phone number formats.
        /// </summary>
        public ICollection<MobilePhoneFormat> PhoneFormats
        {
            get
            {
                if ( _phoneFormats == null )
                {
                    _phoneFormats = LocalSettingService.GetCurrentSettings().PhoneFormats;
                }

                return _phoneFormats;
            }
        }

        /// <summary>
        /// Gets or sets the appearance settings.
        /// </summary>
        public AppearanceSettings AppearanceSettings
        {
            get
            {
                if ( _appearanceSettings == null )
                {
                    _appearanceSettings = LocalSettingService.GetCurrentSettings()?.ApplicationAppearanceSettings;
                }

                return _appearanceSettings;
            }
        }

        /// <summary>
        /// Gets or sets the deep link settings.
        /// </summary>
        public DeepLinkSettings DeepLinkSettings
        {
            get
            {
                if ( _deepLinkSettings == null )
                {
                    _deepLinkSettings = LocalSettingService.GetCurrentSettings()?.DeepLinkSettings;
                }
                return _deepLinkSettings;
            }
        }

        /// <summary>
        /// Gets the application values dictionary.
        /// </summary>
        /// <value>The application values.</value>
        public DictionaryModel AppValues { get; private set; }

        /// <summary>
        /// Gets the current contexts.
        /// </summary>
        public IEnumerable<LocalContext> CurrentContexts
        {
            get
            {
                if ( _currentContexts == null )
                {
                    // The cache is cleared by the ContextHasChanged handler, so this list reloads
                    // after context changes.
                    _currentContexts = LocalContextService.All();
                }

                return _currentContexts;
            }
        }

        /// <summary>
        /// Gets or sets whether this application should show exceptions.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance should show exceptions; otherwise, <c>false</c>.
        /// </value>
        public bool ShowExceptions
        {
            get => _showExceptions;
            set
            {
                _showExceptions = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is demo mode.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is demo mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsDemoMode { get; set; } = AppConfig.IsDemoMode;

        /// <summary>
        /// Gets the mobile global cache for this application.
        /// </summary>
        /// <value>
        /// The mobile cache.
        /// </value>
        public ICache Cache { get; }

        /// <summary>
        /// Gets the image loader.
        /// </summary>
        /// <value>
        /// The image loader.
        /// </value>
        public ImageLoader ImageLoader { get; }

        /// <summary>
        /// Gets the color palette in use by this application instance.
        /// </summary>
        public IReadOnlyDictionary<string, string> ColorPalette
        {
            get
            {
                if ( _colorPalette == null )
                {
                    // The palette is built once from the appearance settings in effect at first
                    // read. Later settings changes do not rebuild it.
                    _colorPalette = GetColorPalette();
                }

                return _colorPalette;
            }
        }

        /// <summary>
        /// Gets the application details for this instance, including the user agent.
        /// </summary>
        public ApplicationDetails ApplicationDetails
        {
            get
            {
                if ( _applicationDetails == null )
                {
                    _applicationDetails = new ApplicationDetails();
                }

                return _applicationDetails;
            }
        }

        /// <summary>
        /// Gets a collection of all the defined countries and state combinations.
        /// </summary>
        public IReadOnlyList<CountryDefinedValue> CountryDefinedValues
        {
            get
            {
                if ( _countryDefinedValues == null )
                {
                    // Built once. Later defined-value changes are not picked up by this instance.
                    _countryDefinedValues = GetCountryDefinedValues();
                }

                return _countryDefinedValues;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the remote server supports RealTime communication.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the remote server supports RealTime communication; otherwise, <c>false</c>.
        /// </value>
        public bool IsRealTimeSupported => RockServerVersion >= new Version( 1, 14, 0 );

        /// <summary>
        /// Gets or sets the reload application command.
        /// </summary>
        public ICommand ReloadApplicationCommand { get; set; }

        /// <summary>
        /// Gets or sets the change server command that can be presented at
        /// first run to allow the server to be changed.
        /// </summary>
        public ICommand ChangeServerCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppState"/> class.
        /// </summary>
        /// <param name="appId">The application identifier.</param>
        /// <param name="apiUrl">The API URL.</param>
        /// <param name="apiKey">The API key.</param>
        /// <param name="clearData">if set to <c>true</c> all the app data is cleared before returning.</param>
        public AppState( int appId, string apiUrl, string apiKey, bool clearData )
        {
            AppId = appId;
            ApiUrl = apiUrl;
            ApiKey = apiKey;

            // BaseUrl depends on ApiUrl, so ApiUrl must be set first. The realtime manager keeps
            // this base address, and a later UpdateApiUrl does not reach it.
            _realTimeEngineManager = new RealTimeEngineManager( BaseUrl );
            // Subscribe before any engine is requested, so that every engine is given the sign-in
            // cookie.
            _realTimeEngineManager.PrepareEngine += RealTimeEngineManager_PrepareEngine;

            Cache = new PersistedCache( "Global" );
            ImageLoader = new ImageLoader();

            // The stores are cleared before SetupAppValues and before any lazy settings property
            // is read, so a cleared start loads nothing stale.
            if ( clearData == true )
            {
                LocalAppValueService.DeleteAll();
                LocalAuthService.DeleteAll();
                LocalBlockService.DeleteAll();
                LocalCampusService.DeleteAll();
                LocalContextService.DeleteAll();
                LocalInteractionService.DeleteAll();
                LocalLayoutService.DeleteAll();
                LocalPageService.DeleteAll();
                LocalPersonService.DeleteAll();
                LocalSettingService.DeleteAll();

                Cache.Empty();
                ImageLoader.EmptyCache();
            }

            _services = new Dictionary<Type, Lazy<object>>
            {
                [typeof( DefaultTemplates )] = new Lazy<object>( () => new DefaultTemplates() ),
                [typeof( SearchTemplates )] = new Lazy<object>( () => new SearchTemplates() )
            };

            // Device data must exist before UpdateDeviceDisplay, which writes display values into
            // it.
            SetupDeviceData();

            UpdateDeviceDisplay();

            // The CollectionChanged handler is attached at the end of SetupAppValues. The default
            // values it adds are therefore not written back to storage.
            SetupAppValues();

            // These static event subscriptions are removed in Dispose. Without disposal they keep
            // this instance alive.
            DeviceDisplay.MainDisplayInfoChanged += DeviceDisplay_MainDisplayInfoChanged;
            LocalContextService.ContextHasChanged += LocalContextService_ContextHasChanged;
        }

        #endregion

        #region Dispose Support

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose( bool disposing )
        {
            if ( !_disposedValue )
            {
                if ( disposing )
                {
                    // Dispose runs its cleanup at most once; later calls do nothing.
                    Cache.Dispose();

                    ImageLoader.Dispose();

                    DeviceDisplay.MainDisplayInfoChanged -= DeviceDisplay_MainDisplayInfoChanged;
                    LocalContextService.ContextHasChanged -= LocalContextService_ContextHasChanged;
                    // This detach assumes SetupAppValues ran, which the constructor always does.
                    AppValues.CollectionChanged -= AppValues_CollectionChanged;
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Immediately dispose this instance and release any managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
        }

        #endregion

        #region IServiceProvider Methods

        /// <summary>
        /// Gets an instance of a type that has been registered on this instance.
        /// </summary>
        /// <param name="type">The required type.</param>
        /// <returns>An instance of the type.</returns>
        public object GetService( Type type )
        {
            // Each registered service is created once, on first request, and then shared. An
            // unregistered type throws KeyNotFoundException.
            if ( _services.TryGetValue( type, out var service ) )
            {
                return service.Value;
            }

            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Gets an instance of a type that has been registered on this instance.
        /// </summary>
        /// <typeparam name="T">The required type.</typeparam>
        /// <returns>An instance of the type.</returns>
        public T GetService<T>()
        {
            // The cast throws if a registration maps the type to an instance of another type.
            return ( T ) GetService( typeof( T ) );
        }

        #endregion

        #region Support Methods

        /// <summary>
        /// Setups the device information that never changes during app execuction.
        /// </summary>
        private void SetupDeviceData()
        {
            DeviceData = new DeviceData
            {
                Manufacturer = DeviceInfo.Manufacturer,
                Model = DeviceInfo.Model,
                Name = DeviceInfo.Name,
                ApplicationVersion = AppInfo.VersionString,
                ShellVersion = typeof( AppState ).Assembly.GetName().Version.ToString()
            };

            if ( DeviceInfo.Idiom == DeviceIdiom.Phone )
            {
                DeviceData.DeviceType = Rock.Common.Mobile.Enums.DeviceType.Phone;
            }
            else if ( DeviceInfo.Idiom == DeviceIdiom.Tablet )
            {
                DeviceData.DeviceType = Rock.Common.Mobile.Enums.DeviceType.Tablet;
            }
            else if ( DeviceInfo.Idiom == DeviceIdiom.Watch )
            {
                DeviceData.DeviceType = Rock.Common.Mobile.Enums.DeviceType.Watch;
            }
            else
            {
                DeviceData.DeviceType = Rock.Common.Mobile.Enums.DeviceType.Undefined;
            }

            if ( DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.iOS )
            {
                DeviceData.DevicePlatform = Rock.Common.Mobile.Enums.DevicePlatform.iOS;
            }
            else if ( DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android )
            {
                DeviceData.DevicePlatform = Rock.Common.Mobile.Enums.DevicePlatform.Android;
            }
            else
            {
                DeviceData.DevicePlatform = Rock.Common.Mobile.Enums.DevicePlatform.Undefined;
            }
        }

        /// <summary>
        /// Updates the device display information that might change during app execuction.
        /// </summary>
        private void UpdateDeviceDisplay()
        {
            // Density is assumed non-zero; the width and height below divide by it.
            DeviceData.Density = DeviceDisplay.MainDisplayInfo.Density;

            //
            // Width and Height in the API represents the CSS pixels measurements, so convert them.
            //
            DeviceData.Width = DeviceDisplay.MainDisplayInfo.Width / DeviceData.Density;
            DeviceData.Height = DeviceDisplay.MainDisplayInfo.Height / DeviceData.Density;

            if ( DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait )
            {
                DeviceData.Orientation = DeviceOrientation.Portrait;
            }
            else if ( DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape )
            {
                DeviceData.Orientation = DeviceOrientation.Landscape;
            }
            else
            {
                DeviceData.Orientation = DeviceOrientation.Undefined;
            }

            // Property-change notifications go through the weak manager, so handlers do not keep
            // their subscribers alive.
            OnPropertyChanged( nameof( DeviceData ) );
        }

        /// <summary>
        /// Setups the application values.
        /// </summary>
        private void SetupAppValues()
        {
            var localAppValues = LocalAppValueService.All().ToList();

            AppValues = new DictionaryModel();
            foreach ( var localAppValue in localAppValues )
            {
                // When stored keys repeat, the first entry wins and later duplicates are skipped.
                if ( !AppValues.ContainsKey( localAppValue.Key ) )
                {
                    try
                    {
                        // If the stored text is not valid JSON, the value is deleted from storage
                        // instead of stopping startup.
                        AppValues.Add( localAppValue.Key, JsonConvert.DeserializeObject( localAppValue.Value ) );
                    }
                    catch
                    {
                        // If exception occurs, the local storage value must not be valid JSON object
                        LocalAppValueService.Delete( localAppValue.Key );
                    }
                }
            }

            // for "PushNotificationHasBeenRequested", return false if not already populated
            if ( !AppValues.ContainsKey( AppValuePushNotificationHasBeenRequested ) )
            {
                // Both notification flags always exist as false when unset, so readers need no key
                // check.
                AppValues[AppValuePushNotificationHasBeenRequested] = false;
            }

            // for "NotificationsAreEnabled", return false if not already populated
            if ( !AppValues.ContainsKey( AppValueNotificationsAreEnabled ) )
            {
                AppValues[AppValueNotificationsAreEnabled] = false;
            }

            AppValues.CollectionChanged += AppValues_CollectionChanged;
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            try
            {
                // Exceptions thrown by handlers are swallowed, so a failing listener cannot break
                // a property setter.
                _weakEventManager.HandleEvent( this, new PropertyChangedEventArgs( propertyName ), nameof( PropertyChanged ) );
            }
            catch { }
        }

        /// <summary>
        /// Perform the action based on the configuration provided.
        /// </summary>
        /// <param name="navigationAction">The navigation configuration.</param>
        /// <param name="queryStringParameters">The query parameters.</param>
        /// <returns>True if the operation completed successfully.</returns>
        public async Task<bool> PerformNavigationAction( Page currentPage, MobileNavigationActionViewModel navigationAction, Dictionary<string, string> queryStringParameters = null )
        {
            // A null action or None counts as success, not failure.
            if ( navigationAction == null || navigationAction.Type == MobileNavigationActionType.None )
            {
                // Nothing to do here.
                return true;
            }
            else if ( navigationAction.Type == MobileNavigationActionType.Pop )
            {
                // Without a PopCount, one page is popped, and the previous page is never reloaded.
                await Current.PopPagesAsync( currentPage, navigationAction.PopCount.GetValueOrDefault( 1 ), false );
                return true;
            }
            else if ( navigationAction.Type == MobileNavigationActionType.DismissCoverSheet )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( currentPage );
                return true;
            }

            NavigateMode? navigateMode = null;

            if ( navigationAction.Type == MobileNavigationActionType.Push )
            {
                navigateMode = NavigateMode.Push;
            }
            else if ( navigationAction.Type == MobileNavigationActionType.Replace )
            {
                navigateMode = NavigateMode.Replace;
            }
            else if ( navigationAction.Type == MobileNavigationActionType.Show )
            {
                navigateMode = NavigateMode.Show;
            }

            // Types outside Push, Replace and Show, or a missing page Guid, return false.
            if ( navigateMode != null && navigationAction.PageGuid.HasValue )
            {
                return await NavigateToPage( currentPage, navigationAction.PageGuid.Value, navigateMode.Value, queryStringParameters );
            }

            return false;
        }

        /// <summary>
        /// Navigates to the specified page.
        /// </summary>
        /// <param name="pageGuid">Unique identifier of the page to navigate to.</param>
        /// <param name="mode">The navigation mode.</param>
        /// <param name="queryStringParams">Query string to send as part of the navigation.</param>
        /// <returns><c>true</c> if the navigation completed successfully, <c>false</c> if the page is invalid.</returns>
        public async Task<bool> NavigateToPage( Page currentPage, Guid pageGuid, NavigateMode mode, Dictionary<string, string> queryStringParams = null, bool waitForReady = false )
        {
            var page = LocalPageService.Get( pageGuid );
            if ( page == null )
            {
                return false;
            }

            //
            // Check for special case.
            //
            if ( page.PageType == MobilePageType.ExternalBrowser || page.PageType == MobilePageType.Browser )
            {
                // Browser pages open outside the shell and skip the cover-sheet and fullscreen
                // handling below.
                return await NavigateToWebPageAsync( page.PageType, page.WebPageUrl, queryStringParams );
            }

            //
            // If we are currently in a cover sheet, ignore everything and always
            // use a cover sheet navigation.
            //
            if ( currentPage.IsInCoverSheet() )
            {
                return await CoverSheetHelper.PerformCoverSheetNavigationAsync( currentPage, pageGuid, mode, queryStringParams, waitForReady );
            }

            //
            // If we are moving to fullscreen, reset with our fullscreen shell.
            //
            if ( page.ShowFullScreen && !( Application.Current.MainPage is FullscreenPageShell ) )
            {
                var newShell = new FullscreenPageShell();

                await newShell.SetRootPageAsync( pageGuid, queryStringParams, waitForReady );

                Application.Current.MainPage = newShell;

                return true;
            }
            //
            // Move out of fullscreen and back to tabbed.
            //
            else if ( !page.ShowFullScreen && Application.Current.MainPage is FullscreenPageShell )
            {
                await ( Application.Current as App ).InitializeMainPageAsync( pageGuid, queryStringParams, waitForReady );
                return true;
            }

            var mainPage = Application.Current.MainPage;

            if ( mainPage is IRockShell shell )
            {
                //
                // If we are replacing the current page, make sure we can unload.
                //
                if ( mode == NavigateMode.Replace )
                {
                    // Only Replace asks the current page whether it may unload. Push and Show
                    // leave it on the stack.
                    if ( currentPage is RockPage rockPage && !await rockPage.CanUnloadAsync() )
                    {
                        return false;
                    }
                }

                // The shell always receives a non-null parameter dictionary.
                await shell.NavigateToPageAsync( currentPage, pageGuid, mode, queryStringParams ?? new Dictionary<string, string>(), waitForReady );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Navigates to the homepage.
        /// </summary>
        /// <returns><c>true</c> if the navigation occurred, otherwise <c>false</c>.</returns>
        public async Task<bool> NavigateToHomepageAsync( Page currentPage )
        {
            LocalPage page;

            var shell = Application.Current.MainPage as IRockShell;

            if ( shell != null )
            {
                page = LocalPageService.Get( shell.GetHomepageGuidFromPage( currentPage ) );
            }
            else
            {
                page = LocalPageService.GetHomepage();
            }

            //
            // If we are moving to fullscreen, reset with our fullscreen shell.
            //
            if ( page.ShowFullScreen && !( Application.Current.MainPage is FullscreenPageShell ) )
            {
                var newShell = new FullscreenPageShell();

                await newShell.SetRootPageAsync( page.Guid, null, false );

                Application.Current.MainPage = newShell;

                return true;
            }
            //
            // Move out of fullscreen and back to tabbed.
            //
            else if ( !page.ShowFullScreen && Application.Current.MainPage is FullscreenPageShell )
            {
                await ( Application.Current as App ).InitializeMainPageAsync( page.Guid, null, false );

                return true;
            }

            if ( shell != null )
            {
                shell.NavigateToHomepage( currentPage );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pops the top page from the stack.
        /// </summary>
        /// <param name="reloadPreviousPage">if set to <c>true</c> the parent page will reload itself.</param>
        /// <returns></returns>
        public async Task PopPageAsync( Page currentPage, bool reloadPreviousPage = false )
        {
            //
            // If we are currently in a cover sheet, ignore everything and always
            // use a cover sheet navigation.
            //
            if ( currentPage.IsInCoverSheet() )
            {
                await CoverSheetHelper.PerformCoverSheetNavigationPopAsync( currentPage, 1, reloadPreviousPage );
                return;
            }

            var mainPage = Application.Current.MainPage;

            if ( mainPage is IRockShell shell )
            {
                // Pops of a single page respect the page's unload check. PopPagesAsync does not
                // ask.
                if ( currentPage is RockPage rockPage && !await rockPage.CanUnloadAsync() )
                {
                    return;
                }

                await shell.PopPageAsync( currentPage, 1, reloadPreviousPage );
            }
        }

        /// <summary>
        /// Pops the specified pages from the stack.
        /// </summary>
        /// <param name="currentPage">The current page.</param>
        /// <param name="count">The number of pages to pop.</param>
        /// <param name="reloadPreviousPage">if set to <c>true</c> the parent page will reload itself.</param>
        /// <returns></returns>
        public async Task PopPagesAsync( Page currentPage, int count, bool reloadPreviousPage )
        {
            //
            // If we are currently in a cover sheet, ignore everything and always
            // use a cover sheet navigation.
            //
            if ( currentPage.IsInCoverSheet() )
            {
                await CoverSheetHelper.PerformCoverSheetNavigationPopAsync( currentPage, count, reloadPreviousPage );
                return;
            }

            if ( Application.Current.MainPage is IRockShell shell )
            {
                await shell.PopPageAsync( currentPage, count, reloadPreviousPage );
            }
        }

        /// <summary>
        /// Pops any items in the nav stack that are after the specified page,
        /// effectively bringing that page to the front of the navigation stack.
        /// </summary>
        /// <param name="page">The page to be brought to the front.</param>
        public async Task BringPageToFrontAsync( Page page )
        {
            if ( Application.Current.MainPage is IRockShell shell )
            {
                await shell.BringPageToFrontAsync( page );
            }
        }

        /// <summary>
        /// Gets the pages that are currently displayed in the nav stacks.
        /// </summary>
        /// <returns>A collection of pages that are visible.</returns>
        public IEnumerable<Page> GetDisplayedPages()
        {
            if ( Application.Current.MainPage is IRockShell shell )
            {
                return shell.GetDisplayedPages();
            }

            return [];
        }

        /// <summary>
        /// Gets the page that is currently selected as the primary display stack.
        /// </summary>
        /// <returns>A page instance or <c>null</c> if nothing is available.</returns>
        public Page GetCurrentPage()
        {
            if ( Application.Current.MainPage is IRockShell shell )
            {
                return shell.GetCurrentPage();
            }

            return null;
        }

        /// <summary>
        /// Navigates to the specified web page.
        /// </summary>
        /// <param name="pageType">The type of web page to display.</param>
        /// <param name="url">The target URL.</param>
        /// <param name="queryString">The query string parameters.</param>
        /// <returns><c>true</c> if the browser was launched with the URL; otherwise <c>false</c>.</returns>
        private async Task<bool> NavigateToWebPageAsync( MobilePageType pageType, string url, Dictionary<string, string> queryString )
        {
            if ( queryString != null )
            {
                foreach ( var param in queryString )
                {
                    string paramQueryStringValue;

                    // If the impersonation token param is empty, fetch the impersonation token.
                    // Targeting a special case instead of thinking of impersonation as part of the generic query string processing
                    // because would very likely want to do api call done here in case where the it's function is not
                    // to produce a query string value.
                    if ( param.Key == "rckipid" && param.Value.ToStringSafe() == string.Empty )
                    {
                        string impersonationToken = await ApplicationApi.GetPersonImpersonationToken( null, 1, null );
                        paramQueryStringValue = "rckipid=" + WebUtility.UrlEncode( impersonationToken );
                    }
                    else
                    {
                        paramQueryStringValue = WebUtility.UrlEncode( param.Key ) + "=" + WebUtility.UrlEncode( param.Value.ToStringSafe() );
                    }

                    // Each parameter is appended with "?" the first time and "&" after that. For
                    // example, "a/b" with {x=1, y=2} becomes "a/b?x=1&y=2".
                    url += ( url.Contains( "?" ) ? "&" : "?" ) + paramQueryStringValue;
                }
            }

            switch ( pageType )
            {
                // Internal page
                case MobilePageType.Browser:
                    return await NavigateToBrowserAsync( url );

                // Full browser
                case MobilePageType.ExternalBrowser:
                    return await NavigateToExternalBrowserAsync( url );

                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks if we need to append a person impersonation token to the URL and then navigates to the browser.
        /// </summary>
        /// <param name="url">A raw URL.</param>
        /// <returns></returns>
        public async Task<bool> NavigateToExternalBrowserAsync( string url )
        {
            // Any failure, from URL parsing, token fetch or launch, is swallowed and reported as
            // false.
            try
            {
                UriBuilder uriBuilder = new UriBuilder( url );

                if ( uriBuilder.Query.IsNotNullOrWhiteSpace() )
                {
                    var qs = System.Web.HttpUtility.ParseQueryString( uriBuilder.Query );

                    // Only a key that is present with an empty value is filled in. Other values
                    // pass through unchanged.
                    if ( qs["rckipid"] != null && qs["rckipid"] == string.Empty )
                    {
                        var impersonationToken = await ApplicationApi.GetPersonImpersonationToken( null, 1, null );
                        qs["rckipid"] = impersonationToken;
                    }

                    // The collection is re-serialized, so the encoding of the other parameters may
                    // differ from the input.
                    uriBuilder.Query = qs.ToString();
                }

                // Launch the specified URL in the external browser.
                await Browser.OpenAsync( uriBuilder.Uri, BrowserLaunchMode.External );

                return true;
            }
            catch ( Exception )
            {
            }

            return false;
        }

        /// <summary>
        /// Navigates the browser internal in the control.
        /// </summary>
        /// <param name="url">Target URL.  Must be bet absolute URL.</param>
        /// <returns><c>false</c> if the URL is invalid, otherwise <c>true</c>.</returns>
        public async Task<bool> NavigateToBrowserAsync( string url )
        {
            // Relative or malformed URLs are rejected here rather than passed to the browser.
            if ( Uri.TryCreate( url, UriKind.Absolute, out Uri uri ) )
            {
                await Browser.OpenAsync( uri, BrowserLaunchMode.SystemPreferred );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates the current person's data.
        /// </summary>
        /// <param name="person">The person.</param>
        public void UpdateCurrentPerson( MobilePerson person )
        {
            // A null person signs out: stored people are removed, and the token change resets the
            // realtime connection.
            if ( person == null )
            {
                LocalPersonService.DeleteAll();
                CurrentPerson = null;
            }
            else
            {
                // The stored record is updated in place, so fields outside this list are kept.
                var localPerson = LocalPersonService.GetCurrentPerson() ?? new LocalPerson();

                localPerson.FirstName = person.FirstName;
                localPerson.NickName = person.NickName;
                localPerson.LastName = person.LastName;
                localPerson.Email = person.Email;
                localPerson.Gender = person.Gender;
                // Only the date part of the birth date is kept, so the time of day is dropped.
                localPerson.BirthDate = person.BirthDate?.Date;
                localPerson.HomeAddress = person.HomeAddress;
                localPerson.HomePhone = person.HomePhone;
                localPerson.MobilePhone = person.MobilePhone;
                localPerson.CampusGuid = person.CampusGuid;
                localPerson.AuthToken = person.AuthToken;
                localPerson.PersonAliasId = person.PersonAliasId;
                localPerson.PersonAliasGuid = person.PersonAliasGuid;
                localPerson.PhotoUrl = person.PhotoUrl;
                localPerson.SecurityGroupGuids = person.SecurityGroupGuids;
                localPerson.PersonalizationSegmentGuids = person.PersonalizationSegmentGuids;
                localPerson.Guid = person.PersonGuid;
                localPerson.PersonId = person.PersonId;
                localPerson.AlternateId = person.AlternateId;
                localPerson.AttributeValues = person.AttributeValues;
                localPerson.IdKey = person.IdKey;

                LocalPersonService.Save( localPerson );

                CurrentPerson = localPerson;
            }
        }

        /// <summary>
        /// Updates the URL of the API endpoint.
        /// </summary>
        /// <param name="apiUrl">Target API URL endpoint.</param>
        public void UpdateApiUrl( string apiUrl )
        {
            // Only REST calls see the new URL. BaseUrl changes with it, but the realtime manager
            // keeps the base it was built with.
            ApiUrl = apiUrl;
        }

        /// <summary>
        /// Creates the color palette as a dictionary for fast lookup.
        /// </summary>
        /// <returns>A RockColorPallete that represents the default and custom color pallet.</returns>
        private IReadOnlyDictionary<string, string> GetColorPalette()
        {
            var colorPalette = new Dictionary<string, string>( StringComparer.InvariantCultureIgnoreCase );

            // Initialize the color palette to the default color palette. This is
            // mainly to support backwards compatibility so that blocks and actions
            // can always use a color like "red-500" even if the user has custom palette
            // colors for their site.
            foreach ( var colorMap in Utilities.ColorPalette.ColorMaps )
            {
                foreach ( var intensity in colorMap.ColorSaturations )
                {
                    // Default keys are the lower-cased colour, a dash and the intensity. For
                    // example, "Red" at 500 gives "red-500". Lookups ignore case.
                    var key = $"{colorMap.Color.ToLower()}-{intensity.Intensity}";

                    colorPalette.Add( key, intensity.ColorValue );
                }
            }

            // Store the custom colors.
            if ( AppearanceSettings?.PaletteColors != null )
            {
                foreach ( var kvp in AppearanceSettings.PaletteColors )
                {
                    // Custom palette entries override defaults with the same key, or add new ones.
                    colorPalette.AddOrReplace( kvp.Key, kvp.Value );
                }
            }

            return colorPalette;
        }

        /// <summary>
        /// Gets all the defined country and state combinations.
        /// </summary>
        /// <returns>A collection of <see cref="CountryDefinedValue" /> objects that represent all the countries and their states.</returns>
        private IReadOnlyList<CountryDefinedValue> GetCountryDefinedValues()
        {
            var countryDefinedValues = LocalDefinedValueService.GetByDefinedType( LocalDefinedValue.DefinedTypes.Countries );
            var stateDefinedValues = LocalDefinedValueService.GetByDefinedType( LocalDefinedValue.DefinedTypes.AddressState );

            return countryDefinedValues
                .Select( a => new CountryDefinedValue( a, stateDefinedValues.Where( b => b.GetAttributeValue( "Country" ).AsGuid() == a.Guid ) ) )
                .ToList();
        }

        /// <summary>
        /// Connects to the requested RealTime Topic. This is only valid if the
        /// server supports RealTime communications.
        /// </summary>
        /// <typeparam name="TServer">The server topic to be joined.</typeparam>
        /// <param name="topicIdentifier">The topic identifier to join.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<Topic<TServer>> GetRealTimeTopicAsync<TServer>( string topicIdentifier, CancellationToken cancellationToken )
            where TServer : IServerTopic, new()
        {
            // Realtime requires server version 1.14 or later; see IsRealTimeSupported.
            if ( !IsRealTimeSupported )
            {
                throw new Exception( "Rock Server does not support RealTime communication." );
            }

            // Topic joins must be cancelable, so the None token is rejected outright.
            if ( cancellationToken == CancellationToken.None )
            {
                throw new Exception( "Passing None for a cancellation token is not valid." );
            }

            var engine = await _realTimeEngineManager.GetEngineAsync( cancellationToken );

            // The token may be cancelled while the engine is being obtained, so it is checked
            // again before joining.
            cancellationToken.ThrowIfCancellationRequested();

            return await engine.JoinTopicAsync<TServer>( topicIdentifier, cancellationToken );
        }

        /// <summary>
        /// Connects to the requested RealTime Topic. This is only valid if the
        /// server supports RealTime communications.
        /// </summary>
        /// <param name="topicIdentifier">The topic identifier to join.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<Topic> GetRealTimeTopicAsync( string topicIdentifier, CancellationToken cancellationToken )
        {
            if ( !IsRealTimeSupported )
            {
                throw new Exception( "Rock Server does not support RealTime communication." );
            }

            if ( cancellationToken == CancellationToken.None )
            {
                throw new Exception( "Passing None for a cancellation token is not valid." );
            }

            var engine = await _realTimeEngineManager.GetEngineAsync( cancellationToken );

            cancellationToken.ThrowIfCancellationRequested();

            return await engine.JoinTopicAsync( topicIdentifier, cancellationToken );
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the ContextHasChanged event of the LocalContextService control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void LocalContextService_ContextHasChanged( object sender, EventArgs e )
        {
            // Clearing the cache makes CurrentContexts reload from LocalContextService on next
            // read.
            _currentContexts = null;
        }

        /// <summary>
        /// Handles the MainDisplayInfoChanged event of the DeviceDisplay control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DisplayInfoChangedEventArgs"/> instance containing the event data.</param>
        private void DeviceDisplay_MainDisplayInfoChanged( object sender, DisplayInfoChangedEventArgs e )
        {
            UpdateDeviceDisplay();
        }

        /// <summary>
        /// Handles the CollectionChanged event of the AppValues dictionary.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void AppValues_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
        {
            // Only Add, Replace and Remove are persisted. Other actions, such as Reset, leave
            // storage untouched.
            if ( e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace )
            {
                foreach ( KeyValuePair<string, object> userPreference in e.NewItems )
                {
                    // Values are stored as JSON, which is the form SetupAppValues parses back on
                    // the next start.
                    LocalAppValueService.UpdateValue( userPreference.Key, userPreference.Value.ToJson() );
                }
            }
            else if ( e.Action == NotifyCollectionChangedAction.Remove )
            {
                foreach ( KeyValuePair<string, object> userPreference in e.OldItems )
                {
                    LocalAppValueService.Delete( userPreference.Key );
                }
            }
        }

        /// <summary>
        /// Handles the PrepareEngine event from the RealTimeEngineManager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The engine that is being prepared.</param>
        private void RealTimeEngineManager_PrepareEngine( object sender, Engine e )
        {
            // The ".ROCK" cookie carries the current sign-in token to the live server; with no
            // token the connection is made without one.
            if ( CurrentPerson?.AuthToken.IsNotNullOrWhiteSpace() == true )
            {
                // The cookie domain is the host of ApiUrl, which must be an absolute URL or the
                // Uri constructor throws.
                e.CookieContainer.Add( new Cookie( ".ROCK", CurrentPerson.AuthToken, "/", new Uri( ApiUrl ).Host ) );
            }
        }

        #endregion
    }
}
