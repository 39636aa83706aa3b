// Stands in for the phone's platform layer: registers this folder's device services with MAUI
// Essentials (through its own SetDefault/SetCurrent hooks, which are internal, so by reflection)
// and the UI-thread dispatcher with MAUI. The device keeps its files in IXROVO_DEVICE_DIR
// (default: the user's local data folder, IxroVo-device); the app's own local data folder
// (Environment.SpecialFolder.LocalApplicationData, where its database lives) is the device's
// "files" folder, as the app's private storage is on the phone.

using System.Reflection;
using Microsoft.Maui.Dispatching;

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// The device services of this machine.
    /// </summary>
    public static class DeviceServices
    {
        private static bool _registered;

        /// <summary>
        /// Registers the device services; call it first, before MAUI or the app is touched.
        /// </summary>
        public static void Register()
        {
            if ( _registered )
            {
                return;
            }

            _registered = true;

            var folder = Environment.GetEnvironmentVariable( "IXROVO_DEVICE_DIR" );
            if ( string.IsNullOrWhiteSpace( folder ) )
            {
                folder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create ), "IxroVo-device" );
            }

            Directory.CreateDirectory( folder );

            var dispatcher = DeviceDispatcher.Current;
            DispatcherProvider.SetCurrent( dispatcher );
            Hook( typeof( MainThread ), "SetCustomImplementation", ( Func<bool> ) ( () => !dispatcher.IsDispatchRequired ), ( Action<Action> ) ( a => dispatcher.Dispatch( a ) ) );

            Hook( typeof( Preferences ), "SetDefault", new DevicePreferences( Path.Combine( folder, "preferences.json" ) ) );
            var files = new DeviceFileSystem( folder );
            Hook( typeof( FileSystem ), "SetCurrent", files );
            Environment.SetEnvironmentVariable( "XDG_DATA_HOME", files.AppDataDirectory );
            Hook( typeof( DeviceInfo ), "SetCurrent", new DevicePhoneInfo() );
            Hook( typeof( DeviceDisplay ), "SetCurrent", new DevicePhoneDisplay() );
            Hook( typeof( AppInfo ), "SetCurrent", new DeviceAppInfo() );
            Hook( typeof( Connectivity ), "SetCurrent", new DeviceConnectivity() );
            Hook( typeof( HapticFeedback ), "SetDefault", new DeviceHaptics() );
            Hook( typeof( Browser ), "SetDefault", new DeviceBrowser() );
            Hook( typeof( Launcher ), "SetDefault", new DeviceLauncher() );
            Hook( typeof( Share ), "SetDefault", new DeviceShare() );
            Hook( typeof( Clipboard ), "SetDefault", new DeviceClipboard() );
            Hook( typeof( Email ), "SetDefault", new DeviceEmail() );
            Hook( typeof( Sms ), "SetDefault", new DeviceSms() );
            Hook( typeof( PhoneDialer ), "SetDefault", new DevicePhoneDialer() );
            Hook( typeof( Map ), "SetDefault", new DeviceMap() );
            Hook( typeof( Geolocation ), "SetDefault", new DeviceGeolocation() );
            Hook( typeof( Geocoding ), "SetCurrent", new DeviceGeocoding() );
            Hook( typeof( MediaPicker ), "SetDefault", new DeviceMediaPicker() );
            Hook( typeof( FilePicker ), "SetDefault", new DeviceFilePicker() );

            // VersionTracking keeps Essentials' own implementation, which reads Preferences and AppInfo above.
        }

        /// <summary>
        /// What the phone would hand to another app: one line on standard output.
        /// </summary>
        internal static void Open( string app, string what )
        {
            Console.WriteLine( $">> {app}: {what}" );
        }

        /// <summary>
        /// The file the user picks: IXROVO_PICK_FILE, or null (cancelled) when it is not set.
        /// </summary>
        internal static FileResult PickFile( string what )
        {
            var path = Environment.GetEnvironmentVariable( "IXROVO_PICK_FILE" );
            var found = !string.IsNullOrWhiteSpace( path ) && File.Exists( path );

            Open( what, found ? path : "cancelled" );

            return found ? new FileResult( Path.GetFullPath( path ) ) : null;
        }

        private static void Hook( Type type, string method, params object[] args )
        {
            type.GetMethod( method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ).Invoke( null, args );
        }
    }
}
