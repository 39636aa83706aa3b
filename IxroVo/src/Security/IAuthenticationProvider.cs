namespace IxroVo.Security
{
    /// <summary>
    /// Logs the person in with an outside identity provider.
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Gets the name of the provider shown to the person.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Logs the person in with the provider.
        /// </summary>
        /// <returns>The details of the person, or <c>null</c> if the login failed.</returns>
        Task<object> Authenticate();
    }
}
