/*
 * Replaces the web view's chrome client so that pages asking for geolocation get an answer based
 * on the app's location-when-in-use permission.
 */
using Android.Content;
using Android.Webkit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Renderers
{
    public class WebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        public WebViewRenderer( Context context ) : base( context )
        {
        }

        protected override void OnElementChanged( ElementChangedEventArgs<Xamarin.Forms.WebView> e )
        {
            base.OnElementChanged( e );

            if ( e.NewElement != null )
            {
                var geoWebChromeClient = new GeoWebViewClient();
                Control.SetWebChromeClient( geoWebChromeClient );
            }
        }

        public class GeoWebViewClient : WebChromeClient
        {
            /// <summary>
            /// Checks the permission first and asks the user only if it is not granted yet.
            /// </summary>
            public override async void OnGeolocationPermissionsShowPrompt( string origin, GeolocationPermissions.ICallback callback )
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if ( status != PermissionStatus.Granted )
                {
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }

                // The answer is not retained, so the page's next geolocation request comes back
                // here.
                callback.Invoke( origin, status == PermissionStatus.Granted, false );
            }
        }
    }
}
