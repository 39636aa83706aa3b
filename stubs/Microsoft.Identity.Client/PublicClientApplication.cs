// Stands in for Microsoft.Identity.Client (MSAL), whose Microsoft Entra sign-in service can't be reached
// from this machine: the interactive sign-in answers with the identity named by the environment variable
// ENTRA_IDENTITY, a list of claims such as "sub=e1;preferred_username=ann@example.com;given_name=Ann;family_name=Lee";
// unset, the sign-in fails as a cancelled one would.

using System.Security.Claims;

namespace Microsoft.Identity.Client
{
    /// <summary>
    /// How the sign-in asks the person.
    /// </summary>
    public enum Prompt
    {
        /// <summary>
        /// Ask only when needed.
        /// </summary>
        NoPrompt
    }

    /// <summary>
    /// An application signing people in with Microsoft Entra.
    /// </summary>
    public interface IPublicClientApplication
    {
        /// <summary>
        /// Starts an interactive sign-in for the scopes.
        /// </summary>
        /// <param name="scopes">The scopes asked for.</param>
        /// <returns>The sign-in to set up and run.</returns>
        AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive( IEnumerable<string> scopes );
    }

    /// <summary>
    /// Builds an <see cref="IPublicClientApplication"/>.
    /// </summary>
    public class PublicClientApplicationBuilder : IPublicClientApplication
    {
        /// <summary>
        /// Starts a builder for the application's client id.
        /// </summary>
        /// <param name="clientId">The client id.</param>
        /// <returns>The builder.</returns>
        public static PublicClientApplicationBuilder Create( string clientId ) => new PublicClientApplicationBuilder();

        /// <summary>
        /// Sets the tenant.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>The builder.</returns>
        public PublicClientApplicationBuilder WithTenantId( string tenantId ) => this;

        /// <summary>
        /// Sets where the sign-in returns to.
        /// </summary>
        /// <param name="redirectUri">The address.</param>
        /// <returns>The builder.</returns>
        public PublicClientApplicationBuilder WithRedirectUri( string redirectUri ) => this;

        /// <summary>
        /// Builds the application.
        /// </summary>
        /// <returns>The application.</returns>
        public IPublicClientApplication Build() => this;

        /// <inheritdoc/>
        public AcquireTokenInteractiveParameterBuilder AcquireTokenInteractive( IEnumerable<string> scopes ) => new AcquireTokenInteractiveParameterBuilder();
    }

    /// <summary>
    /// Sets up and runs an interactive sign-in.
    /// </summary>
    public class AcquireTokenInteractiveParameterBuilder
    {
        /// <summary>
        /// Sets how the person is asked.
        /// </summary>
        /// <param name="prompt">The prompt.</param>
        /// <returns>The builder.</returns>
        public AcquireTokenInteractiveParameterBuilder WithPrompt( Prompt prompt ) => this;

        /// <summary>
        /// Sets whether the sign-in shows in the app's own web view.
        /// </summary>
        /// <param name="useEmbeddedWebView">True for the embedded web view.</param>
        /// <returns>The builder.</returns>
        public AcquireTokenInteractiveParameterBuilder WithUseEmbeddedWebView( bool useEmbeddedWebView ) => this;

        /// <summary>
        /// Signs in: succeeds with the identity that ENTRA_IDENTITY names.
        /// </summary>
        /// <returns>The result.</returns>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            var claims = ( Environment.GetEnvironmentVariable( "ENTRA_IDENTITY" ) ?? string.Empty )
                .Split( ';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries )
                .Select( p => p.Split( '=', 2 ) )
                .Where( p => p.Length == 2 )
                .Select( p => new Claim( p[0], p[1] ) )
                .ToList();

            if ( claims.Count == 0 )
            {
                throw new OperationCanceledException( "No identity is set in ENTRA_IDENTITY." );
            }

            return Task.FromResult( new AuthenticationResult { ClaimsPrincipal = new ClaimsPrincipal( new ClaimsIdentity( claims, "Entra" ) ) } );
        }
    }

    /// <summary>
    /// The result of a sign-in.
    /// </summary>
    public class AuthenticationResult
    {
        /// <summary>
        /// Gets the signed-in person's claims.
        /// </summary>
        public ClaimsPrincipal ClaimsPrincipal { get; init; }
    }
}
