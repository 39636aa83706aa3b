using System;

namespace Rock.Common.Mobile.Blocks.Login
{
    /// <summary>
    /// Contains the configuration information for the Login block.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Gets or sets the registration page URL.
        /// </summary>
        /// <value>
        /// The registration page URL.
        /// </value>
        public Guid? RegistrationPageGuid { get; set; }

        /// <summary>
        /// Gets or sets the forgot password URL.
        /// </summary>
        /// <value>
        /// The forgot password URL.
        /// </value>
        public string ForgotPasswordUrl { get; set; }

        /// <summary>
        /// Gets or sets the login page navigation URL. This is the "destination".
        /// </summary>
        /// <value>
        /// The login page navigation URL.
        /// </value>
        public Guid? ReturnPageGuid { get; set; }

        /// <summary>
        /// Gets or sets the cancel page navigation URL.
        /// </summary>
        /// <value>
        /// The cancel page navigation URL.
        /// </value>
        public Guid? CancelPageGuid { get; set; }

        /// <summary>
        /// Gets or sets the header content.
        /// </summary>
        /// <value>
        /// The header content.
        /// </value>
        public string HeaderContent { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the footer content.
        /// </summary>
        /// <value>
        /// The footer content.
        /// </value>
        public string FooterContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the username field should autofocus on load.
        /// </summary>
        /// <value>
        /// <c>true</c> if username field should autofocus; otherwise, <c>false</c>.
        /// </value>
        public bool AutoFocus { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether the Auth0 SSO login is enabled.
        /// </summary>
        public bool EnableAuth0Login { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Microsoft Entra SSO login is enabled.
        /// </summary>
        public bool EnableEntraLogin { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the database (username/password) login is enabled.
        /// </summary>
        public bool EnableDatabaseLogin { get; set; }

        /// <summary>
        /// Gets or sets the label for the Auth0 SSO login button. Null means use the default.
        /// </summary>
        public string Auth0LoginButtonText { get; set; }

        /// <summary>
        /// Gets or sets the label for the Microsoft Entra SSO login button. Null means use the default.
        /// </summary>
        public string EntraLoginButtonText { get; set; }
    }
}
