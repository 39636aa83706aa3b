using System;
using System.Linq;
using System.Threading.Tasks;

using Auth0.OidcClient;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;

using Microsoft.Extensions.DependencyInjection;

using Rock.Common.Mobile.Enums;
using Rock.Common.Mobile.Security.Authentication;
using Rock.Enums;

using IBrowser = IdentityModel.OidcClient.Browser.IBrowser;
#if ANDROID
using LoginResult = IdentityModel.OidcClient.LoginResult;

#endif

namespace IxroVo.Authentication
{
    public partial class Auth0AuthenticationProvider
    {
        #region Fields

        /// <summary>
        /// The <see cref="Auth0Client"/> instance to handle the authentication.
        /// </summary>
        private Auth0Client _authClient;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the Auth0 domain.
        /// </summary>
        public string Domain { get; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Auth0AuthenticationProvider"/> class.
        /// </summary>
        /// <param name="clientId">The client ID.</param>
        /// <param name="domain">The Auth0 domain.</param>
        public Auth0AuthenticationProvider( string clientId, string domain )
        {
            if ( domain.IsNullOrWhiteSpace() || string.IsNullOrWhiteSpace( clientId ) )
            {
                return;
            }

            Domain = domain;

            var scheme = PlatformUtils.Current.BundleIdOrPackageName.ToLower();

            var options = new Auth0ClientOptions
            {
                Domain = Domain,
                ClientId = clientId,
                Scope = "openid profile email phone_number user_metadata",
                RedirectUri = $"{scheme}://auth0/callback",
                PostLogoutRedirectUri = $"{scheme}://auth0/callback"
            };

            _authClient = new Auth0Client( options );
        }

        #endregion Constructor

        #region IAuthenticationProvider

        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        public string FriendlyName => "Auth0";

        /// <summary>
        /// Authenticates this instance.
        /// </summary>
        /// <returns>The <see cref="ExternalAuthenticationUserInfoBag"/> object with the user's information, an error message
        /// if the authentication failed with an exception or null if the authentication was cancelled.</returns>
        public async Task<object> Authenticate()
        {
            try
            {
                var result = await _authClient.LoginAsync();

                if ( result.IsError
                    || result.AccessToken.IsNullOrWhiteSpace() )
                {
                    return null;
                }

                var userInfo = await _authClient.GetUserInfoAsync( result.AccessToken );

                return AuthenticationHelper.GetGenericUserInfoFromClaims( SupportedAuthenticationProvider.Auth0, userInfo.Claims.ToList() );
            }
            catch
            {
                return "An error has occurred during authentication. Please try again or contact a system administrator.";
            }
        }

        /// <summary>
        /// Logs out this instance if possible.
        /// </summary>
        /// <returns>The result of the logout.</returns>
        public async Task<object> LogoutAsync()
        {
            var result = await _authClient.LogoutAsync();

            return result;
        }

        #endregion IAuthenticationProvider
    }
}
