using System;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Identity.Client;

using IxroVo.Security;
using Rock.Common.Mobile.Enums;
#if ANDROID
using IBrowser = IdentityModel.OidcClient.Browser.IBrowser;
using Rock.Common.Mobile.Maui.Authentication;
using Android.Service.Autofill;
#endif

namespace IxroVo.Authentication
{
    /// <summary>
    /// Authenticates with the Entra ID provider.
    /// </summary>
    /// <seealso cref="IxroVo.Security.IAuthenticationProvider" />
    internal class EntraAuthenticationProvider : IAuthenticationProvider
    {
        #region Fields

        /// <summary>
        /// Gets the scopes.
        /// </summary>
        public static readonly string[] Scopes = new string[] { "openid", "profile" };

        private readonly IPublicClientApplication authenticationClient;

        #endregion Fields

        #region Properties

        /// <inheritdoc/>
        public string FriendlyName => "Microsoft Entra";

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EntraAuthenticationProvider"/> class.
        /// </summary>
        /// <param name="tenantId">The tenant ID.</param>
        /// <param name="clientId">The client ID.</param>
        public EntraAuthenticationProvider( string tenantId, string clientId )
        {
            var currentPlatform = PlatformUtils.Current;

            authenticationClient = PublicClientApplicationBuilder.Create( clientId )
                .WithTenantId( tenantId )
                .WithRedirectUri( $"{currentPlatform.BundleIdOrPackageName.ToLower()}://entra/callback" )
#if ANDROID
                .WithParentActivityOrWindow( () => Microsoft.Maui.ApplicationModel.Platform.CurrentActivity )
#endif
                .Build();
        }

        #endregion Constructor

        #region IAuthenticationProvider

        /// <inheritdoc/>
        public async Task<object> Authenticate()
        {
            AuthenticationResult result;

            try
            {
                result = await authenticationClient.AcquireTokenInteractive( Scopes )
                    .WithPrompt( Prompt.NoPrompt )
                    .WithUseEmbeddedWebView( true )
                    .ExecuteAsync();
            }
            catch
            {
                return null;
            }

            var claims = result.ClaimsPrincipal.Claims.ToList();

            var bag = AuthenticationHelper.GetGenericUserInfoFromClaims( SupportedAuthenticationProvider.Entra, claims );

            if ( bag.Email.IsNullOrWhiteSpace() )
            {
                var possibleEmailClaimValue = claims.FirstOrDefault( c => c.Type == "preferred_username" )?.Value;
                if ( possibleEmailClaimValue.IsNotNullOrWhiteSpace() && possibleEmailClaimValue.Contains( "@" ) )
                {
                    bag.Email = possibleEmailClaimValue;
                }
            }

            return bag;
        }

        /// <summary>
        /// Logs out this instance (not supported)
        /// </summary>
        /// <exception>
        /// Not supported by Entra.
        /// </exception>
        public Task<object> LogoutAsync()
        {
            throw new NotSupportedException( "Logout is not supported for Entra." );
        }

        #endregion IAuthenticationProvider
    }
}
