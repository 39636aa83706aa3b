namespace Rock.Common.Mobile.Enums
{
    /// <summary>
    /// The outside providers a person can log in with.
    /// </summary>
    public enum SupportedAuthenticationProvider
    {
        /// <summary>
        /// Auth0.
        /// </summary>
        Auth0 = 0,

        /// <summary>
        /// Microsoft Entra ID.
        /// </summary>
        Entra = 1
    }
}
