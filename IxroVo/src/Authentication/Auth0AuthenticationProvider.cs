using System.Security.Claims;

using Rock.Common.Mobile.Enums;

using Rock.Common.Mobile.Security.Authentication;
using IxroVo.Security;

namespace IxroVo.Authentication
{
    /// <summary>
    /// Authenticates with Auth0.
    /// </summary>
    /// <seealso cref="IxroVo.Security.IAuthenticationProvider" />
    public partial class Auth0AuthenticationProvider : IAuthenticationProvider
    { }
}
