/*
 * Shows a web page whose address can receive a token before loading. Setting Source starts a
 * background task that rebuilds the URL and publishes the result as WebViewSource on the main
 * thread. The inner content is built only once the view has a parent and no content yet. That
 * content is an activity indicator above a hidden web view bound to WebViewSource. The first
 * completed navigation hides the indicator and reveals the web view.
 */
using IxroVo.RestServices;
using System;
using System.Web;

namespace IxroVo.Cms;

public class WebView : ContentView
{
    /// <summary>
    /// The resolved URL for the inner web view, or null when Source could not be parsed.
    /// </summary>
    private string _webViewSource;
    private ActivityIndicator _loadingIndicator;
    private Microsoft.Maui.Controls.WebView _webView;

    public static readonly BindableProperty SourceProperty = BindableProperty.Create( nameof( Source ),
        typeof( string ),
        typeof( WebView ),
        defaultBindingMode: BindingMode.OneWay,
        propertyChanged: SourcePropertyChanged );

    public string Source
    {
        get => ( string ) GetValue( SourceProperty );
        set => SetValue( SourceProperty, value );
    }

    public string WebViewSource => _webViewSource;
    

    private static void SourcePropertyChanged( BindableObject bindable, object oldValue, object newValue )
    {
        var webView = ( WebView ) bindable;
        
        // Runs off the UI thread because filling the token awaits an API call; the result is
        // handed back to the main thread below.
        _ = Task.Run( async () =>
        {
            string webViewSource;

            try
            {
                // A null or malformed value throws here, and the catch block turns that into a
                // null WebViewSource.
                var uri = new UriBuilder( ( string ) newValue );

                if ( uri.Query.IsNotNullOrWhiteSpace() )
                {
                    var qs = HttpUtility.ParseQueryString( uri.Query );

                    // Fills the key only when it is present with no value. For example,
                    // "?rckipid=&a=1" gets a token, while "?a=1" is left unchanged.
                    if ( qs["rckipid"] != null && qs["rckipid"] == string.Empty )
                    {
                        qs["rckipid"] = await ApplicationApi.GetPersonImpersonationToken( null, 1, null );
                    }

                    // Writes the edited collection back as an encoded query string, keeping the
                    // other parameters.
                    uri.Query = qs.ToString();
                }

                webViewSource = uri.Uri.ToString();
            }
            catch
            {
                webViewSource = null;
            }
            
            MainThread.BeginInvokeOnMainThread( () =>
            {
                // Drops results from an earlier Source value that finished after a newer one was
                // set. It also skips notifying when the URL is unchanged.
                if ( ( string ) newValue == webView.Source && webView._webViewSource != webViewSource )
                {
                    // Raising changing and changed around the field write lets the binding made in
                    // UpdateContent push the new URL into the inner web view.
                    webView.OnPropertyChanging( nameof( webView.WebViewSource ) );

                    webView._webViewSource = webViewSource;

                    webView.OnPropertyChanged( nameof( webView.WebViewSource ) );
                }
            } );
        } );
    }

    protected override void OnParentSet()
    {
        base.OnParentSet();
        
        // Don't call UpdateContent until we have a parent and all the
        // ancestor tree is populated. This allows us to make use of
        // parent sizes in the future.
        // https://github.com/xamarin/Xamarin.Forms/issues/9584#issuecomment-626087617
        if ( Parent != null && Content == null )
        {
            UpdateContent();
        }
    }

    private void UpdateContent()
    {
        var stackLayout = new StackLayout()
        {
            Spacing = 0
        };

        _loadingIndicator = new ActivityIndicator();
        stackLayout.Children.Add( _loadingIndicator );

        // The height is taken from the device height so the page has room before any layout
        // measurement.
        _webView = new Microsoft.Maui.Controls.WebView
        {
            HeightRequest = AppState.Current.DeviceData.Height
        };
        _webView.SetBinding( Microsoft.Maui.Controls.WebView.SourceProperty, new Binding( nameof( WebViewSource ), source: this ) );
        _webView.Navigated += WebView_Navigated;
        // Kept invisible until the first Navigated event, so the indicator shows while the page
        // loads.
        _webView.Opacity = 0;

        stackLayout.Children.Add( _webView );

        Content = stackLayout;
    }

    private void WebView_Navigated( object sender, WebNavigatedEventArgs e )
    {
        // The indicator is hidden only once, so later navigations do not touch opacity again.
        if ( _loadingIndicator.IsVisible )
        {
            _loadingIndicator.IsVisible = false;
            _webView.Opacity = 1;
        }
    }
}
