/*
 * Signs users in and out through Auth0 on Android. Authenticate opens the Auth0 login, then uses
 * the access token to fetch the user's claims and maps them to generic user info through the
 * shared Auth0 provider. It returns null when login fails or yields no token, and an error message
 * string when anything throws. Callers therefore must check the type of the returned object.
 */
using Android.Content;

using IdentityModel.OidcClient;

using Auth0.OidcClient;

using IxroVo.Cms;
using IxroVo.PlatformSpecific.Android;
using IxroVo.Security;

using Xamarin.Forms;
using IdentityModel.OidcClient.Browser;
using Android.Widget;
using Android.Content.Res;
using Rock.Common.Mobile.Security.Authentication;
using IxroVo.Security.Authentication.Auth0;
using System;
using System.Linq;

namespace IxroVo.Droid.Security
{
    /// <summary>
    /// Implements the Android detailed functions of the Auth0 Authentication.
    /// </summary>
    public class Auth0AuthenticationProvider : IAuthenticationProvider
    {
        private readonly Auth0Client _authClient;

        #region Properties
        public string Domain { get; }

        #endregion Properties

        public Auth0AuthenticationProvider( string clientId, string domain )
        {
            Domain = domain;

            // Get Platform Utils for bundle id.
            var bundleId = DependencyService.Get<IPlatformUtils>().BundleIdOrPackageName;

            // The login and logout redirects both use the app's bundle id or package name as the
            // URI scheme, with the path auth0/callback.
            _authClient = new Auth0Client( new Auth0ClientOptions
            {
                Domain = Domain,
                ClientId = clientId,
                Scope = "openid profile email phone_number user_metadata",
                RedirectUri = $"{bundleId}://auth0/callback",
                PostLogoutRedirectUri = $"{bundleId}://auth0/callback",
            } );
        }


        public string FriendlyName
        {
            get
            {
                return "Auth0";
            }
        }

        public async System.Threading.Tasks.Task<object> Authenticate()
        {
            try
            {
                var loginResult = await _authClient.LoginAsync();

                // If there is an error, alert the user.
                if ( loginResult.IsError || loginResult.AccessToken.IsNullOrWhiteSpace() )
                {
                    // An error result or an empty or whitespace access token is reported as null,
                    // not as a message or an exception.
                    return null;
                }

                // Got a good access token so now we can get the user claims
                var userInfoResult = await _authClient.GetUserInfoAsync( loginResult.AccessToken );
                // The claims are copied into a list and mapped by the static helper of the shared
                // Auth0 provider.
                var userInfo = IxroVo.Security.Authentication.Auth0.Auth0AuthenticationProvider.GetGenericUserInfoFromClaims( userInfoResult.Claims.ToList() );

                return userInfo;
            }
            catch
            {
                // Any exception from the login or the user-info call becomes this message string
                // instead of propagating.
                return "An error has occurred during authentication. Please try again or contact a system administrator.";
            }
        }

        public async System.Threading.Tasks.Task<object> LogoutAsync()
        {
            // Passes false to LogoutAsync and returns the library's result object as it is.
            var result = await _authClient.LogoutAsync( false );

            return result;
        }
    }
}
