namespace Rock.Common.Mobile.Security.Authentication
{
    /// <summary>
    /// SHELL
    /// </summary>
    public class ExternalAuthenticationUserInfoBag
    {
    }
}
