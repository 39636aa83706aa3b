/*
 * A button that runs an external authentication provider when pressed and, if the provider returns
 * a token, passes that token on to a bound command. The constructor sets the button's Command to
 * Authenticate. IsAuthenticating is true while the provider call is awaited and is reset in a
 * finally block, so bindings can show progress. AuthenticatedCommand must be assigned before a
 * login succeeds, because it is invoked without a null check.
 */
using System;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;

using Microsoft.Maui.Controls;

using IxroVo.Commands;
using IxroVo.Security;

namespace IxroVo.Cms
{
    public class ExternalLoginButton : Button
    {
        private IAuthenticationProvider _platformProvider;

        public AsyncCommand AuthenticatedCommand { get; set; }

        /// <summary>
        /// Determines if the authentication is  being performed. 
        /// </summary>
        public static BindableProperty IsAuthenticatingProperty = BindableProperty.Create(nameof(IsAuthenticating), typeof(bool), typeof(ExternalLoginButton), default(bool), BindingMode.OneWay);

        public bool IsAuthenticating
        {
            get => (bool)GetValue( IsAuthenticatingProperty );
            set => SetValue( IsAuthenticatingProperty, value );
        }

        /// <summary>
        /// Gets the internal provider. This allows the class being bound
        /// to save state before calling Authenticate.
        /// </summary>
        internal IAuthenticationProvider InternalProvider => _platformProvider;

        public ExternalLoginButton(IAuthenticationProvider provider)
        {
            _platformProvider = provider;
            // Pressing the button therefore always goes through Authenticate, which does the flag
            // handling around the provider call.
            this.Command = new AsyncCommand(Authenticate);
        }

        public async Task Authenticate()
        {
            this.IsAuthenticating = true;
            try
            {
                var jwt = await _platformProvider.Authenticate();
                // A null token ends the attempt without running AuthenticatedCommand, and the
                // finally block still clears the flag.
                if(jwt == null)
                {
                    return;
                }

                await this.AuthenticatedCommand.ExecuteAsync( jwt );
            }
            finally
            {
                // This runs on success, on a null token and on an exception, so IsAuthenticating
                // cannot stay true after a failed provider or command call.
                this.IsAuthenticating = false;
            }
        }
    }
}
