// Stands in for the phone's location and its photo/file pickers, which MAUI Essentials leaves
// unimplemented on plain net10.0. The location is the setting IXROVO_LOCATION ("latitude,longitude";
// unset = location turned off); a picker returns the file named by IXROVO_PICK_FILE (unset = the user
// cancels), and prints one line saying what it was asked.

using System.Globalization;

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// The phone's location, from the setting.
    /// </summary>
    internal sealed class DeviceGeolocation : IGeolocation
    {
        public bool IsListeningForeground => false;

        public bool IsEnabled => Current() != null;

        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed
        {
            add { }
            remove { }
        }

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult( Current() );

        public Task<Location> GetLocationAsync( GeolocationRequest request, CancellationToken cancelToken )
        {
            return Task.FromResult( Current() ?? throw new FeatureNotEnabledException( "Location is turned off (IXROVO_LOCATION is not set)." ) );
        }

        public Task<bool> StartListeningForegroundAsync( GeolocationListeningRequest request ) => Task.FromResult( false );

        public void StopListeningForeground()
        {
        }

        private static Location Current()
        {
            var parts = Environment.GetEnvironmentVariable( "IXROVO_LOCATION" )?.Split( ',' );

            return parts?.Length == 2
                ? new Location( double.Parse( parts[0], CultureInfo.InvariantCulture ), double.Parse( parts[1], CultureInfo.InvariantCulture ) ) { Timestamp = DateTimeOffset.Now }
                : null;
        }
    }

    /// <summary>
    /// Geocoding needs the phone maker's service; nothing is found here.
    /// </summary>
    internal sealed class DeviceGeocoding : IGeocoding
    {
        public Task<IEnumerable<Placemark>> GetPlacemarksAsync( double latitude, double longitude ) => Task.FromResult( Enumerable.Empty<Placemark>() );

        public Task<IEnumerable<Location>> GetLocationsAsync( string address ) => Task.FromResult( Enumerable.Empty<Location>() );
    }

    /// <summary>
    /// The camera and the photo gallery.
    /// </summary>
    internal sealed class DeviceMediaPicker : IMediaPicker
    {
        public bool IsCaptureSupported => true;

        public Task<FileResult> PickPhotoAsync( MediaPickerOptions options ) => Task.FromResult( DeviceServices.PickFile( "pick photo" ) );

        public Task<List<FileResult>> PickPhotosAsync( MediaPickerOptions options ) => Task.FromResult( List( DeviceServices.PickFile( "pick photos" ) ) );

        public Task<FileResult> CapturePhotoAsync( MediaPickerOptions options ) => Task.FromResult( DeviceServices.PickFile( "take photo" ) );

        public Task<FileResult> PickVideoAsync( MediaPickerOptions options ) => Task.FromResult( DeviceServices.PickFile( "pick video" ) );

        public Task<List<FileResult>> PickVideosAsync( MediaPickerOptions options ) => Task.FromResult( List( DeviceServices.PickFile( "pick videos" ) ) );

        public Task<FileResult> CaptureVideoAsync( MediaPickerOptions options ) => Task.FromResult( DeviceServices.PickFile( "record video" ) );

        internal static List<FileResult> List( FileResult file ) => file == null ? new List<FileResult>() : new List<FileResult> { file };
    }

    /// <summary>
    /// The file picker.
    /// </summary>
    internal sealed class DeviceFilePicker : IFilePicker
    {
        public Task<FileResult> PickAsync( PickOptions options ) => Task.FromResult( DeviceServices.PickFile( "pick file" ) );

        public Task<IEnumerable<FileResult>> PickMultipleAsync( PickOptions options ) => Task.FromResult<IEnumerable<FileResult>>( DeviceMediaPicker.List( DeviceServices.PickFile( "pick files" ) ) );
    }
}
