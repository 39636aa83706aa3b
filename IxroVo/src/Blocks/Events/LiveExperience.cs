using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;

using Rock.Common.Mobile.Blocks.Events.LiveExperience;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.ViewModels;
using WebView = IxroVo.Cms.WebView;

namespace IxroVo.Blocks.Events
{
    /// <summary>
    /// Experience content is presented on the screen in real-time.
    /// </summary>
    [BlockTypeGuid( "969EB376-281C-41D8-B7E9-A183DEA751DB" )]
    public class LiveExperience : BlockBase<Configuration, BlockViewModel<Configuration>>, IPushNotificationBlock, IAttachedListener, IUnloadPageBlock
    {
        #region Keys

        private static class PageParameterKeys
        {
            public const string InteractiveExperienceOccurrenceKey = "InteractiveExperienceOccurrenceKey";
        }

        #endregion

        #region Properties

        /// <summary>
        /// The token that identifies the viewer in the current experience.
        /// </summary>
        protected string Token { get; set; }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            var location = await GetLocationAsync( ViewModel.ConfigurationValues.AlwaysRequestLocation );
            // A missing occurrence key is sent as an empty string, not omitted.
            var occurrenceKey = RockPageView.QueryStringParams.GetValueOrDefault( PageParameterKeys.InteractiveExperienceOccurrenceKey, string.Empty );

            // The device guid and coordinates are sent along with the key; the coordinates are
            // null when no location was obtained.
            var data = new Dictionary<string, object>
            {
                ["OccurrenceKey"] = occurrenceKey,
                [nameof( AppState.PersonalDeviceGuid )] = AppState.Current.PersonalDeviceGuid,
                [nameof( Location.Latitude )] = location?.Latitude,
                [nameof( Location.Longitude )] = location?.Longitude
            };

            // Send the request across the REST wire.
            var response = await this.InvokeBlockActionAsync<JoinExperienceResponse>( "JoinExperience", data );

            // Check if the request was successful, or if it failed.
            if ( !response.IsSuccess )
            {
                Content = new NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = response.ErrorMessage
                };

                return;
            }

            // Update the content to show the stream.
            ConfigureContent( response.Data.Token, location );

            // Added only on a successful join, so without a token there is no keep-screen-on
            // handling and no LeaveExperience call.
            Effects.Add( new OnAttachedListenerEffect() );
        }

        /// <summary>
        /// Sets the content of the block to the webview to inject the token.
        /// </summary>
        /// <param name="token">The token to be injected into the webview content.</param>
        /// <param name="location">The location to provide to the experience stream.</param>
        private void ConfigureContent( string token, Location location )
        {
            var url = ViewModel.ConfigurationValues.Url;

            if ( url.IsNullOrWhiteSpace() )
            {
                // Something isn't configured correctly, no error message
                // because this should not reach in production.
                return;
            }

            // The empty rckipid parameter is appended before the token is substituted into the
            // URL.
            url = url.AppendQueryString( "rckipid", string.Empty );

            if ( location != null )
            {
                // The coordinates use the invariant culture's number format.
                url = url.AppendQueryString( "latitude", location.Latitude.ToString( CultureInfo.InvariantCulture ) );
                url = url.AppendQueryString( "longitude", location.Longitude.ToString( CultureInfo.InvariantCulture ) );
            }

            // The token is escaped because it is placed inside the URL; a URL without the
            // ((Token)) marker is loaded without a token.
            url = url.Replace( "((Token))", Uri.EscapeDataString( token ) );

            var webView = new WebView
            {
                Source = url
            };

            // Kept so OnDetachedFromWindow can send it in LeaveExperience.
            Token = token;

            Content = webView;
        }

        #endregion

        #region IPushNotificationBlock

        /// <inheritdoc/>
        bool IPushNotificationBlock.ShouldHidePushNotification( IDictionary<string, object> data )
        {
            // Only notifications carrying an experience occurrence key are handled by this block;
            // all others are left alone.
            if ( !data.ContainsKey( "Rock-InteractiveExperienceOccurrenceKey" ) )
            {
                return false;
            }

            // Hide if we are currently the active page.
            return AppState.Current.GetCurrentPage() == this.GetXamPage();
        }

        /// <inheritdoc/>
        bool IPushNotificationBlock.DidHandlePushNotificationOpened( IDictionary<string, object> data )
        {
            if ( !data.ContainsKey( "Rock-InteractiveExperienceOccurrenceKey" ) )
            {
                return false;
            }

            // User tapped notification, bring us to the front.
            _ = AppState.Current.BringPageToFrontAsync( this.GetXamPage() );

            // Returns true at once; bringing the page forward is started but not awaited.
            return true;
        }

        #endregion

        #region IAttachedListener

        /// <inheritdoc/>
        void IAttachedListener.OnAttachedToWindow()
        {
            // Check the configuration setting and set the KeepScreenOn property appropriately.
            if ( ViewModel.ConfigurationValues.KeepScreenOn )
            {
                DeviceDisplay.KeepScreenOn = true;
            }
        }

        /// <inheritdoc/>
        void IAttachedListener.OnDetachedFromWindow()
        {
            // Check the configuration setting and unset the KeepScreenOn property appropriately.
            if ( ViewModel.ConfigurationValues.KeepScreenOn )
            {
                // The screen-on flag is cleared only when this block set it, leaving other
                // settings untouched.
                DeviceDisplay.KeepScreenOn = false;
            }

            // Runs without waiting so detaching is not delayed by the network; any failure is
            // never observed.
            _ = Task.Run( async () =>
            {
                // Leave the experience, but do not wait for response.
                await InvokeBlockActionAsync( "LeaveExperience", new Dictionary<string, object>
                {
                    [nameof( Token )] = Token
                } );
            } );
        }

        #endregion

        #region IUnloadPageBlock

        /// <inheritdoc/>
        Task<bool> IUnloadPageBlock.ShouldUnloadPage()
        {
            // Always unloads, so the page is torn down on leave and the detach handler sends
            // LeaveExperience.
            return Task.FromResult( true );
        }

        #endregion

        #region REST Objects

        /// <summary>
        /// The response from the server
        /// </summary>
        private class JoinExperienceResponse
        {
            /// <summary>
            /// The token that allows the client to see the experience.
            /// </summary>
            /// <value>The token that allows the client to see the experience.</value>
            public string Token { get; set; }
        }
        #endregion
    }
}
