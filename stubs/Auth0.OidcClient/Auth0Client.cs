// Stands in for Auth0.OidcClient (not served here, and no Auth0 sign-in service is reached from this
// machine): Auth0Client and Auth0ClientOptions on the served IdentityModel.OidcClient result types.
// The sign-in answers with the identity named by the environment variable AUTH0_IDENTITY, a list of
// claims such as "sub=auth0|1;email=ann@example.com;given_name=Ann;family_name=Lee"; unset, the
// sign-in fails as a refused one would.

using System.Security.Claims;

using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using IdentityModel.OidcClient.Results;

namespace Auth0.OidcClient
{
    /// <summary>
    /// The settings of an <see cref="Auth0Client"/>.
    /// </summary>
    public class Auth0ClientOptions
    {
        /// <summary>
        /// The Auth0 tenant's domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// The application's client id.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The scopes asked for.
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Where the sign-in returns to.
        /// </summary>
        public string RedirectUri { get; set; }

        /// <summary>
        /// Where the sign-out returns to.
        /// </summary>
        public string PostLogoutRedirectUri { get; set; }
    }

    /// <summary>
    /// Signs a person in with Auth0.
    /// </summary>
    public class Auth0Client
    {
        /// <summary>
        /// The environment variable that names the signed-in identity.
        /// </summary>
        public const string IdentityVariable = "AUTH0_IDENTITY";

        /// <summary>
        /// Creates a client for the given settings.
        /// </summary>
        /// <param name="options">The tenant and application settings.</param>
        public Auth0Client( Auth0ClientOptions options )
        {
            Options = options;
        }

        /// <summary>
        /// The tenant and application settings.
        /// </summary>
        public Auth0ClientOptions Options { get; }

        /// <summary>
        /// Signs in: succeeds with the identity that <see cref="IdentityVariable"/> names.
        /// </summary>
        /// <returns>The result, with an access token on success.</returns>
        public Task<LoginResult> LoginAsync()
        {
            var claims = GetClaims();
            if ( claims.Count == 0 )
            {
                return Task.FromResult( new LoginResult( "access_denied", $"No identity is set in {IdentityVariable}." ) );
            }

            var user = new ClaimsPrincipal( new ClaimsIdentity( claims, "Auth0" ) );
            return Task.FromResult<LoginResult>( new SignedIn( user, Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( Environment.GetEnvironmentVariable( IdentityVariable ) ) ) ) );
        }

        /// <summary>
        /// Gets the claims of the person an access token was issued to.
        /// </summary>
        /// <param name="accessToken">The token from <see cref="LoginAsync"/>.</param>
        /// <returns>The person's claims.</returns>
        public Task<UserInfoResult> GetUserInfoAsync( string accessToken )
        {
            return Task.FromResult<UserInfoResult>( new UserInfo( ParseClaims( System.Text.Encoding.UTF8.GetString( Convert.FromBase64String( accessToken ) ) ) ) );
        }

        /// <summary>
        /// Signs out.
        /// </summary>
        /// <returns>How the sign-out browser step ended.</returns>
        public Task<BrowserResultType> LogoutAsync()
        {
            return Task.FromResult( BrowserResultType.Success );
        }

        /// <summary>
        /// Reads the claims <see cref="IdentityVariable"/> names.
        /// </summary>
        private static List<Claim> GetClaims()
        {
            return ParseClaims( Environment.GetEnvironmentVariable( IdentityVariable ) );
        }

        /// <summary>
        /// Splits "type=value;type=value" into claims.
        /// </summary>
        private static List<Claim> ParseClaims( string text )
        {
            return ( text ?? string.Empty )
                .Split( ';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries )
                .Select( p => p.Split( '=', 2 ) )
                .Where( p => p.Length == 2 )
                .Select( p => new Claim( p[0], p[1] ) )
                .ToList();
        }

        /// <summary>
        /// A successful sign-in.
        /// </summary>
        private class SignedIn : LoginResult
        {
            private readonly ClaimsPrincipal _user;

            private readonly string _accessToken;

            public SignedIn( ClaimsPrincipal user, string accessToken )
            {
                _user = user;
                _accessToken = accessToken;
            }

            public override ClaimsPrincipal User => _user;

            public override string AccessToken => _accessToken;
        }

        /// <summary>
        /// The claims of a signed-in person.
        /// </summary>
        private class UserInfo : UserInfoResult
        {
            private readonly IEnumerable<Claim> _claims;

            public UserInfo( IEnumerable<Claim> claims )
            {
                _claims = claims;
            }

            public override IEnumerable<Claim> Claims => _claims;
        }
    }
}
