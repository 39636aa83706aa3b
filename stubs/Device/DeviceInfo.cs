// Stands in for what the phone tells about itself, which MAUI Essentials leaves unimplemented on
// plain net10.0: DeviceInfo, DeviceDisplay, AppInfo, Connectivity and HapticFeedback. The device is
// an Android phone (the head this build replaces), 1080 x 2340 pixels at density 2.75.

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// An Android phone.
    /// </summary>
    internal sealed class DevicePhoneInfo : IDeviceInfo
    {
        public string Model => "DeviceHost";

        public string Manufacturer => "IxroVo";

        public string Name => Environment.MachineName;

        public string VersionString => Version.ToString();

        public Version Version { get; } = new Version( 14, 0 );

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>
    /// The phone's screen, in portrait.
    /// </summary>
    internal sealed class DevicePhoneDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo { get; } = new DisplayInfo( 1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60 );

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// The installed app: its name and version are the app assembly's. The package name is the one
    /// the app's sign-in callbacks name (com.telrovio.church_app) without the '_', which a URI scheme
    /// may not hold: the app builds its redirect URIs from the package name.
    /// </summary>
    internal sealed class DeviceAppInfo : IAppInfo
    {
        public string PackageName => "com.telrovio.churchapp";

        public string Name => "IxroVo";

        public string VersionString => Version.ToString( 3 );

        public Version Version { get; } = typeof( DeviceAppInfo ).Assembly.GetName().Version;

        public string BuildString => Version.Revision.ToString();

        public AppTheme RequestedTheme => AppTheme.Light;

        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;

        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        public void ShowSettingsUI()
        {
            DeviceServices.Open( "settings", PackageName );
        }
    }

    /// <summary>
    /// The phone is online (over this machine's network).
    /// </summary>
    internal sealed class DeviceConnectivity : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Ethernet };

        public NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add { }
            remove { }
        }
    }

    /// <summary>
    /// A vibration nobody feels: printed.
    /// </summary>
    internal sealed class DeviceHaptics : IHapticFeedback
    {
        public bool IsSupported => true;

        public void Perform( HapticFeedbackType type )
        {
            DeviceServices.Open( "haptics", type.ToString() );
        }
    }
}
