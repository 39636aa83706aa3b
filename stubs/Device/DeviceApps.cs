// Stands in for the other apps the phone hands work to (browser, launcher, share sheet, mail, SMS,
// dialer, maps) and for the clipboard, which MAUI Essentials leaves unimplemented on plain net10.0.
// Each prints one line saying what it was asked to open.

namespace IxroVo.Stubs.Device
{
    /// <summary>
    /// The web browser.
    /// </summary>
    internal sealed class DeviceBrowser : IBrowser
    {
        public Task<bool> OpenAsync( Uri uri, BrowserLaunchOptions options )
        {
            DeviceServices.Open( "browser", uri.ToString() );
            return Task.FromResult( true );
        }
    }

    /// <summary>
    /// The app that opens a URI or a file.
    /// </summary>
    internal sealed class DeviceLauncher : ILauncher
    {
        public Task<bool> CanOpenAsync( Uri uri ) => Task.FromResult( true );

        public Task<bool> OpenAsync( Uri uri )
        {
            DeviceServices.Open( "launch", uri.ToString() );
            return Task.FromResult( true );
        }

        public Task<bool> OpenAsync( OpenFileRequest request )
        {
            DeviceServices.Open( "launch", request.File.FullPath );
            return Task.FromResult( true );
        }

        public Task<bool> TryOpenAsync( Uri uri ) => OpenAsync( uri );
    }

    /// <summary>
    /// The share sheet.
    /// </summary>
    internal sealed class DeviceShare : IShare
    {
        public Task RequestAsync( ShareTextRequest request )
        {
            DeviceServices.Open( "share", string.Join( " ", new[] { request.Title, request.Text, request.Uri }.Where( s => !string.IsNullOrEmpty( s ) ) ) );
            return Task.CompletedTask;
        }

        public Task RequestAsync( ShareFileRequest request )
        {
            DeviceServices.Open( "share", request.File.FullPath );
            return Task.CompletedTask;
        }

        public Task RequestAsync( ShareMultipleFilesRequest request )
        {
            DeviceServices.Open( "share", string.Join( " ", request.Files.Select( f => f.FullPath ) ) );
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The mail app.
    /// </summary>
    internal sealed class DeviceEmail : IEmail
    {
        public bool IsComposeSupported => true;

        public Task ComposeAsync( EmailMessage message )
        {
            DeviceServices.Open( "email", $"to {string.Join( ",", message?.To ?? new List<string>() )} subject \"{message?.Subject}\" body \"{message?.Body}\"" );
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The messaging app.
    /// </summary>
    internal sealed class DeviceSms : ISms
    {
        public bool IsComposeSupported => true;

        public Task ComposeAsync( SmsMessage message )
        {
            DeviceServices.Open( "sms", $"to {string.Join( ",", message?.Recipients ?? new List<string>() )} body \"{message?.Body}\"" );
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The phone dialer.
    /// </summary>
    internal sealed class DevicePhoneDialer : IPhoneDialer
    {
        public bool IsSupported => true;

        public void Open( string number )
        {
            DeviceServices.Open( "dial", number );
        }
    }

    /// <summary>
    /// The maps app.
    /// </summary>
    internal sealed class DeviceMap : IMap
    {
        public Task OpenAsync( double latitude, double longitude, MapLaunchOptions options )
        {
            DeviceServices.Open( "map", $"{latitude},{longitude} {options?.Name}".Trim() );
            return Task.CompletedTask;
        }

        public Task OpenAsync( Placemark placemark, MapLaunchOptions options )
        {
            DeviceServices.Open( "map", $"{placemark.Thoroughfare}, {placemark.Locality}, {placemark.AdminArea} {placemark.PostalCode} {placemark.CountryName}".Trim() );
            return Task.CompletedTask;
        }

        public async Task<bool> TryOpenAsync( double latitude, double longitude, MapLaunchOptions options )
        {
            await OpenAsync( latitude, longitude, options );
            return true;
        }

        public async Task<bool> TryOpenAsync( Placemark placemark, MapLaunchOptions options )
        {
            await OpenAsync( placemark, options );
            return true;
        }
    }

    /// <summary>
    /// The clipboard, kept in memory.
    /// </summary>
    internal sealed class DeviceClipboard : IClipboard
    {
        private string _text;

        public bool HasText => !string.IsNullOrEmpty( _text );

        public event EventHandler<EventArgs> ClipboardContentChanged;

        public Task SetTextAsync( string text )
        {
            _text = text;
            ClipboardContentChanged?.Invoke( this, EventArgs.Empty );
            return Task.CompletedTask;
        }

        public Task<string> GetTextAsync() => Task.FromResult( _text );
    }
}
