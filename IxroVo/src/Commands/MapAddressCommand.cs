using System;
using System.Threading.Tasks;

using Microsoft.Maui.Devices.Sensors;

using IxroVo.Cms;

namespace IxroVo.Commands
{
    internal class MapAddressCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            if ( parameter is string addressText )
            {
                await LocateOnNativeMap( addressText );
            }
            else if ( parameter is MapAddressParameters mapAddressParameters)
            {
                var latitude = mapAddressParameters.Latitude;
                var longitude = mapAddressParameters.Longitude;
                var address = mapAddressParameters.Address;

                // Coordinates are reverse geocoded only when both are present; on success the
                // resulting street address replaces any supplied Address text.
                if ( latitude.HasValue && longitude.HasValue )
                {
                    var placeMarks = await Geocoding.GetPlacemarksAsync( new Location( latitude.Value, longitude.Value ) );
                    var placeMark = placeMarks?.FirstOrDefault();
                    if ( placeMark != null )
                    {
                        // A placemark missing parts still yields text, with blanks where those
                        // parts were, so separators may appear without values.
                        address = $"{placeMark.SubThoroughfare} {placeMark.Thoroughfare}, {placeMark.Locality} {placeMark.AdminArea}, {placeMark.PostalCode}";
                    }
                }

                // With no usable address after geocoding, no map is opened at all.
                if ( address.IsNotNullOrWhiteSpace() )
                {
                    await LocateOnNativeMap( address );
                }
            }
        }

        /// <summary>
        /// Opens a platform-specific map application to show the location, or address.
        /// </summary>
        /// <param name="address">An address that can be resolved by a Geocoder.
        /// If a non-specific address is provided, the map may show other matching locations.
        /// </param>
        protected async Task LocateOnNativeMap( string address )
        {
            // '%', '&', '#' and '+' would end or change the q value, so they are percent-encoded
            // first; Uri escapes spaces, so "1 Main St" becomes "1%20Main%20St" in AbsoluteUri.
            var query = address.Replace( "%", "%25" ).Replace( "&", "%26" ).Replace( "#", "%23" ).Replace( "+", "%2B" );
            var uri = DeviceInfo.Platform == DevicePlatform.iOS ?
                new Uri( "maps://https://maps.apple.com/?q=" + query )
                : new Uri( "http://maps.google.com/?q=" + query );

            try
            {
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync( uri.AbsoluteUri );
            }
            catch
            {
                // Any launch failure, such as no map app being able to handle the URI, falls back
                // to opening the same URI in an external browser.
                await AppState.Current.NavigateToExternalBrowserAsync( uri.AbsoluteUri );
            }
        }
    }
}
