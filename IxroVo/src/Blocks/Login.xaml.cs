using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using RestSharp;

using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Security;
using IxroVo.UI;
using IxroVo.UI.Views;
using IxroVo.Utilities;
using IxroVo.RestServices;
using IxroVo.Models;
using Microsoft.Maui.Devices;
using IxroVo.ExtensionMethods;
using IxroVo.Lava;
using IxroVo.Authentication;
using IxroVo.Enums;
using ScrollView = IxroVo.Cms.ScrollView;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Block for Mobile_Login.
    /// </summary>
    [BlockTypeGuid( "6006FE32-DC01-4B1C-A9B8-EE172451F4C5" )]
    public class Login : BlockBase<Rock.Common.Mobile.Blocks.Login.Configuration, IxroVo.ViewModels.BlockViewModel<Rock.Common.Mobile.Blocks.Login.Configuration>>
    {
        #region Data Bags

        /// <summary>
        /// Contains key/value pairs to use as the query parameters in the navigation.
        /// </summary>
        private class PageParameterKeys
        {
            /// <summary>
            /// The page to return to upon login
            /// </summary>
            public const string ReturnPage = "ReturnPage";

            /// <summary>
            /// Parameter to show the Auth0 logout button.
            /// </summary>
            public const string ShowAuth0LogoutButton = "ShowAuth0LogoutButton";
        }

        /// <summary>
        /// Represents the internal view model for decoupling the view logic from the layout on the page.
        /// </summary>
        private class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Identifies when external authentication is in progress. Typically
            /// this would mean the native authentication control is currently open
            /// and processing the user's login.
            /// </summary>
            public bool IsExternallyAuthenticating
            {
                get => GetValue<bool>( nameof( IsExternallyAuthenticating ) );
                set => SetValue( value, nameof( IsExternallyAuthenticating ) );
            }
        }

        /// <summary>
        /// Represents a configuration for an external login button.
        /// </summary>
        private class ExternalAuthProviderBag
        {
            /// <summary>
            /// Gets or sets the key identifier for this provider configuration.
            /// </summary>
            public string Key { get; set; }

            /// <summary>
            /// Gets or sets the display text for the login button.
            /// </summary>
            public string ButtonText { get; set; }

            /// <summary>
            /// Gets or sets the authentication provider instance.
            /// </summary>
            public IAuthenticationProvider Provider { get; set; }
        }

        #endregion

        #region Fields

        private List<ExternalAuthProviderBag> _externalProviders;

        private InternalViewModel _viewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the validation summary control.
        /// </summary>
        /// <value>
        /// The validation summary control.
        /// </value>
        protected Validator ValidationSummary { get; private set; }

        /// <summary>
        /// Gets the username control.
        /// </summary>
        /// <value>
        /// The username control.
        /// </value>
        protected TextBox Username { get; private set; }

        /// <summary>
        /// Gets the password control.
        /// </summary>
        /// <value>
        /// The password control.
        /// </value>
        protected TextBox Password { get; private set; }

        /// <summary>
        /// Gets the login button control.
        /// </summary>
        /// <value>
        /// The login button control.
        /// </value>
        protected Button LoginButton { get; private set; }

        /// <summary>
        /// Gets the register button control.
        /// </summary>
        /// <value>
        /// The register button control.
        /// </value>
        protected Button RegisterButton { get; private set; }

        /// <summary>
        /// Gets the forgot password button control.
        /// </summary>
        /// <value>
        /// The forgot password button control.
        /// </value>
        protected Button ForgotPasswordButton { get; private set; }

        /// <summary>
        /// Gets the error message control.
        /// </summary>
        /// <value>
        /// The error message control.
        /// </value>
        protected NotificationBox ErrorMessage { get; private set; }

        /// <summary>
        /// Gets the cancel button control.
        /// </summary>
        /// <value>
        /// The cancel button control.
        /// </value>
        protected Button CancelButton { get; private set; }

        /// <summary>
        /// Gets the scroll view containing the login form.
        /// </summary>
        /// <value>
        /// The scroll view control.
        /// </value>
        protected ScrollView ScrollView { get; private set; }

        /// <summary>
        /// Gets the keyboard responsive view to adjust layout based on keyboard visibility.
        /// </summary>
        /// <value>The keyboard responsive view.</value>
        private KeyboardResponsiveView KeyboardResponsiveView { get; set; }

        /// <summary>
        /// Gets the unique identifier for the page to navigate to upon successful login.
        /// </summary>
        protected Guid? ReturnPageGuid => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.ReturnPage ).AsGuidOrNull();

        /// <summary>
        /// Gets a value indicating whether to show the Auth0 logout button.
        /// </summary>
        protected bool ShowAuth0LogoutButton => RockPageView.QueryStringParams.GetValueOrNull( PageParameterKeys.ShowAuth0LogoutButton ).AsBooleanOrNull() == true;

        /// <summary>
        /// Gets a value indicating whether the username field should be focused when the page is loaded.
        /// </summary>
        /// <remarks>This property is typically used to enhance user experience by automatically placing
        /// the cursor in the username input field when the page loads, allowing users to start typing immediately without
        /// extra interaction.</remarks>
        /// <value><see langword="true"/> if the username field should automatically receive focus; otherwise, <see
        /// langword="false"/>.</value>
        protected bool AutoFocus => ViewModel.ConfigurationValues.AutoFocus;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Login"/> class.
        /// </summary>
        public Login()
        {
            _viewModel = new InternalViewModel();

            // Expands lets the block fill the available page height, which the star rows of the
            // full screen grid rely on.
            Expands = true;
        }

        #region Methods    

        /// <inheritdoc/>
        protected async override Task OnLoadAsync()
        {
            // Build the list of supported provider settings.
            InitializeExternalAuthProviders();

            // Servers at or below this version get the simpler stacked layout with no header,
            // footer or keyboard handling, and no Auth0-only or Entra-only shortcut.
            if ( AppState.Current.RockServerVersion <= new Version( 1, 15, 0, 16 ) )
            {
                Content = GetLoginView();
            }
            else
            {
                // Load the controls that depend on native platform dependencies that must be
                // configured on the main thread.
                await MainThread.InvokeOnMainThreadAsync( ConfigureControls );
            }
        }

        /// <summary>
        /// Configures how the view is constructed based on the configuration settings.
        /// </summary>
        protected virtual void ConfigureControls()
        {
            // Exactly one external provider with database login off means the form would only show
            // that one button, so the provider is started directly instead. When Auth0 and Entra
            // are both on, neither flag is true and the full view is built.
            var isAuth0Only = ViewModel.ConfigurationValues.EnableAuth0Login
                && !ViewModel.ConfigurationValues.EnableDatabaseLogin
                && !ViewModel.ConfigurationValues.EnableEntraLogin;

            var isEntraOnly = ViewModel.ConfigurationValues.EnableEntraLogin
                && !ViewModel.ConfigurationValues.EnableDatabaseLogin
                && !ViewModel.ConfigurationValues.EnableAuth0Login;

            if ( isAuth0Only )
            {
                // Auth0 only mode - skip wrapper view and directly initiate Auth0 login
                InitiateExternalLogin( "auth0" );

                // No Content is assigned on this path; the page relies on the provider's native UI
                // and the navigation that follows sign-in.
                return;
            }

            if ( isEntraOnly )
            {
                // Entra only mode - skip wrapper view and directly initiate Entra login
                InitiateExternalLogin( "entra" );

                return;
            }

            Content = GetFullScreenLoginView();
        }

        /// <summary>
        /// Gets the full screen login view when multiple login options are available.
        /// </summary>
        /// <returns></returns>
        private KeyboardResponsiveView GetFullScreenLoginView()
        {
            // Created first because the error, validation, register, forgot password, cancel and
            // footer bindings all use it as their source; built later, those bindings would have a
            // null source.
            KeyboardResponsiveView = new KeyboardResponsiveView
            {
                KeyboardShownCommand = new Command( ScrollToBottom )
            };

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },    // Row 0: Scrollable input content
                    new RowDefinition { Height = GridLength.Auto },    // Row 1: Login and additional buttons
                    new RowDefinition { Height = GridLength.Auto }     // Row 2: Footer
                }
            };

            var topContent = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },    // Row 0: Header content
                    new RowDefinition { Height = GridLength.Star },    // Row 1: Login form fields
                    new RowDefinition { Height = GridLength.Auto },    // Row 2: Validation summary
                    new RowDefinition { Height = GridLength.Auto },    // Row 3: Error message
                }
            }.AddCssClass( "login-container gap-row-8" );

            topContent.Add( GetHeaderContent(), 0, 0 );
            topContent.Add( GetLoginFieldContainer(), 0, 1 );
            topContent.Add( GetValidationSummary(), 0, 2 );
            topContent.Add( GetErrorMessageView(), 0, 3 );

            // Only the header, fields and messages scroll; the buttons and footer stay pinned
            // below, outside the ScrollView.
            ScrollView = new ScrollView
            {
                Content = topContent,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            grid.Add( ScrollView, 0, 0 );
            grid.Add( GetLoginButtons(), 0, 1 );
            grid.Add( GetFooterContent(), 0, 2 );

            KeyboardResponsiveView.Content = grid;

            return KeyboardResponsiveView;
        }

        /// <summary>
        /// Gets the login header content.
        /// </summary>
        /// <returns>The login header content.</returns>
        private View GetHeaderContent()
        {
            // Blank header text produces an empty ContentView, so grid row 0 stays in place with
            // no content. The footer follows the same rule.
            if ( ViewModel.ConfigurationValues.HeaderContent.IsNotNullOrWhiteSpace() )
            {
                var mergeFields = LavaHelper.GetCommonMergeFields();
                var html = ViewModel.ConfigurationValues.HeaderContent.ResolveMergeFields( mergeFields );
                // The Lava-merged result is loaded as XAML, so the configured content must produce
                // valid XAML after merging.
                return new ContentView().WrapAndLoadFromXaml( html );
            }
            else
            {
                return new ContentView();
            }
        }

        /// <summary>
        /// Gets the login view contents.
        /// </summary>
        /// <returns>The login view contents.</returns>
        private View GetLoginView()
        {
            var stackLayout = new StackLayout().AddCssClass( "spacing-8" );
            var stack = new StackLayout().AddCssClass( "spacing-8" );

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },    // Row 0: Login field container and validation summary
                    new RowDefinition { Height = GridLength.Auto }     // Row 1: Login buttons
                }
            };

            grid.Add( stack, 0, 0 );
            stack.Children.Add( GetLoginFieldContainer() );
            stack.Children.Add( GetValidationSummary() );
            stack.Children.Add( GetErrorMessageView() );
            stackLayout.Children.Add( grid );
            stackLayout.Children.Add( GetLoginButtons() );

            return stackLayout;
        }

        /// <summary>
        /// Gets the error message view.
        /// </summary>
        /// <returns>The error message view.</returns>
        private View GetErrorMessageView()
        {
            ErrorMessage = new NotificationBox
            {
                NotificationType = NotificationType.Error
            };

            // The error box is hidden while the keyboard is open so the fields keep room on
            // screen. In the legacy layout KeyboardResponsiveView is null, so this source is null.
            ErrorMessage.SetBinding( IsVisibleProperty, new Binding( nameof( KeyboardResponsiveView.KeyboardShown ), source: KeyboardResponsiveView, converter: new InverseBooleanConverter() ) );

            return ErrorMessage;
        }

        /// <summary>
        /// Gets the validation summary.
        /// </summary>
        /// <returns>The validation summary.</returns>
        private View GetValidationSummary()
        {
            ValidationSummary = new Validator
            {
                AutoHide = false
            };
            // Username and Password must already exist here, so GetLoginFieldContainer has to run
            // before GetValidationSummary in both layouts.
            ValidationSummary.ControlsToValidate.Add( Username );
            ValidationSummary.ControlsToValidate.Add( Password );

            // The summary shows only when it has text and the keyboard is closed; both conditions
            // must be true.
            var multibind = new MultiBinding
            {
                Bindings = {
                    new Binding( nameof(ValidationSummary.Text), source: ValidationSummary, converter: new StringIsNotNullOrWhiteSpaceConverter() ),
                    new Binding( nameof(KeyboardResponsiveView.KeyboardShown), source: KeyboardResponsiveView, converter: new InverseBooleanConverter() )
                },
                Converter = new AllTrueMultiConverter()
            };

            ValidationSummary.SetBinding( VisualElement.IsVisibleProperty, multibind );

            return ValidationSummary;
        }

        /// <summary>
        /// Gets the login field container.
        /// </summary>
        /// <returns>The login field container.</returns>
        private View GetLoginFieldContainer()
        {
            var fieldContainer = new FieldContainer
            {
                Title = "Login",
                FieldLayout = FieldLayout.Individual
            };

            Username = new TextBox
            {
                Label = "Username",
                IsRequired = true,
            }.AddCssClass( "username" );
            fieldContainer.Fields.Add( Username );

            Password = new TextBox
            {
                Label = "Password",
                IsPassword = true,
                IsRequired = true,
                ReturnCommand = new AsyncCommand( LoginAsync )
            }.AddCssClass( "password" );

            if ( AutoFocus )
            {
                // The delay is passed as a number; 300 is assumed to be milliseconds, giving the
                // page time to appear before focus is requested.
                Username.FocusWhenReady( 300 );
                // Next moves from username to password. This is set only when auto focus is on;
                // otherwise the platform default return key is kept.
                Username.ReturnType = ReturnType.Next;
            }

            fieldContainer.Fields.Add( Password );

            return fieldContainer;
        }

        /// <summary>
        /// Validates the form and logs the person in using the API supported by the server.
        /// </summary>
        private async Task LoginAsync()
        {
            // Validation checks that both required fields are filled before any request is sent;
            // on failure the summary shows the messages and the button is never disabled.
            if ( !ValidationSummary.Validate().IsValid )
            {
                return;
            }

            // Disabled so a second tap cannot start another login while one is in flight; the
            // finally block re-enables it on every path, including a failed request or an
            // exception.
            LoginButton.IsEnabled = false;

            try
            {
                // Servers at or above this version take the block action "MobileLogin"; anything
                // older only has the REST endpoint. The early return keeps the legacy call from
                // also running after a successful new-style login.
                if ( AppState.Current.RockServerVersion >= new Version( "1.13.0.24" ) )
                {
                    await PerformRockV13LoginAsync();
                    return;
                }

                await PerformLegacyLoginAsync();
            }
            finally
            {
                LoginButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Initializes the external authentication provider bag list.
        /// </summary>
        private void InitializeExternalAuthProviders()
        {
            var providers = new List<ExternalAuthProviderBag>();
            var localSetting = LocalSettingService.GetCurrentSettings();

            if ( ViewModel.ConfigurationValues.EnableAuth0Login )
            {
                // Client settings come from the app's local settings, not from the block
                // configuration.
                var auth0Provider = AuthenticationHelper.GetAuth0Provider( localSetting.Auth0ClientId, localSetting.Auth0ClientDomain );
                // A blank configured label falls back to the provider's FriendlyName; Entra below
                // works the same way.
                var auth0ButtonText = ViewModel.ConfigurationValues.Auth0LoginButtonText.IsNullOrWhiteSpace() ? auth0Provider.FriendlyName : ViewModel.ConfigurationValues.Auth0LoginButtonText;

                providers.Add( new ExternalAuthProviderBag
                {
                    Provider = auth0Provider,
                    ButtonText = auth0ButtonText,
                    Key = "auth0"
                } );
            }

            if ( ViewModel.ConfigurationValues.EnableEntraLogin )
            {
                var entraProvider = AuthenticationHelper.GetMicrosoftEntraAuthProvider( localSetting.EntraTenantId, localSetting.EntraClientId );
                var entraButtonText = ViewModel.ConfigurationValues.EntraLoginButtonText.IsNullOrWhiteSpace() ? entraProvider.FriendlyName : ViewModel.ConfigurationValues.EntraLoginButtonText;

                providers.Add( new ExternalAuthProviderBag
                {
                    Provider = entraProvider,
                    ButtonText = entraButtonText,
                    Key = "entra"
                } );
            }

            // Assigned once per load, before the view is built. GetLoginButtons and
            // InitiateExternalLogin both read this list and assume it is not null.
            _externalProviders = providers;
        }

        /// <summary>
        /// Performs login using the newer API (Rock 13+).
        /// </summary>
        private async Task PerformRockV13LoginAsync()
        {
            // rememberMe is always true, so the server is always asked for a persisted login; the
            // legacy path sends Persisted=true for the same reason.
            var requestParams = new Dictionary<string, object>
            {
                ["username"] = Username.Text,
                ["password"] = Password.Text,
                ["rememberMe"] = true
            };

            // The device guid is sent only when the app has one; the server call still goes ahead
            // without it.
            if ( AppState.Current.PersonalDeviceGuid.HasValue )
            {
                requestParams.Add( "PersonalDeviceGuid", AppState.Current.PersonalDeviceGuid.Value.ToString() );
            }

            var loginResponse = await InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Login.MobileLoginResult>( "MobileLogin", requestParams );

            // A successful call with no Person is treated as a failed login, so the person in app
            // state is never set to null.
            if ( loginResponse.IsSuccess && loginResponse.Data?.Person != null )
            {
                await UpdatePersonAndNavigateAsync( loginResponse.Data.Person );
            }
            else
            {
                // The server's message is preferred; the generic text only appears when the server
                // sends none.
                ErrorMessage.Text = loginResponse.ErrorMessage ?? "Unable to login, your username or password may be incorrect.";
            }
        }

        /// <summary>
        /// Updates the current person in app state and navigates to the appropriate destination.
        /// </summary>
        /// <param name="person">The person.</param>
        private async Task UpdatePersonAndNavigateAsync( Rock.Common.Mobile.MobilePerson person )
        {
            // The person is stored before navigating so that the destination page already sees the
            // signed-in user.
            AppState.Current.UpdateCurrentPerson( person );

            // Destinations are tried in this order: close the cover sheet, then the ReturnPage
            // from the query string, then the configured return page, then the home page. A query
            // string value wins over configuration.
            if ( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
            else if ( ReturnPageGuid.HasValue )
            {
                // The current query string parameters are passed on to the return page.
                await AppState.Current.NavigateToPage( this.GetXamPage(), ReturnPageGuid.Value, NavigateMode.Show, RockPageView.QueryStringParams, false );
            }
            else if ( ViewModel.ConfigurationValues.ReturnPageGuid.HasValue )
            {
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.ReturnPageGuid.Value, NavigateMode.Show, RockPageView.QueryStringParams, false );
            }
            else
            {
                await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
            }
        }

        /// <summary>
        /// Returns a <see cref="MobilePerson"/> object that represents the person signing in.
        /// </summary>
        /// <param name="externallyAuthenticatedUserInfo">The external user's information that will be passed to the server to create or find the person who will be logged in.</param>
        /// <returns></returns>
        private async Task<Rock.Common.Mobile.MobilePerson> CreateOrGetPersonWithExternalLoginInfoAsync( Rock.Common.Mobile.Security.Authentication.ExternalAuthenticationUserInfoBag externallyAuthenticatedUserInfo )
        {
            var requestParams = new Dictionary<string, object>
            {
                ["userInfo"] = externallyAuthenticatedUserInfo,
                ["provider"] = externallyAuthenticatedUserInfo.Provider,
                ["rememberMe"] = true
            };

            if ( AppState.Current.PersonalDeviceGuid.HasValue )
            {
                requestParams.Add( "PersonalDeviceGuid", AppState.Current.PersonalDeviceGuid.Value.ToString() );
            }

            var loginResult = await InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Login.MobileLoginResult>( "ProcessExternalLogin", requestParams );
            // A successful call with no Person is treated as failure too, as in the normal login,
            // so a null return always follows the toast.
            if ( !loginResult.IsSuccess || loginResult.Data?.Person is null )
            {
                await ToastHelper.ShowToastAsync( "There was an error processing your login." );
                return null;
            }

            return loginResult.Data.Person;
        }

        /// <summary>
        /// Called by the different configurations of the Auth component to log the current user in and navigate.
        /// The <paramref name="parameter"/> object will contain information required to match the user information
        /// to the community profile in Rock.
        /// </summary>
        /// <param name="parameter">An object that contains the user information passed back from the auth service.</param>
        private async Task UpdateCurrentPersonWithAuthenticationInfoAsync( object parameter )
        {
            // The auth component reports success with a user info bag and failure with a message
            // string; any other value is ignored.
            if ( parameter is Rock.Common.Mobile.Security.Authentication.ExternalAuthenticationUserInfoBag identity )
            {
                var person = await CreateOrGetPersonWithExternalLoginInfoAsync( identity );
                // A failed server lookup returns null here after a toast has already been shown,
                // so the current person is kept and the page stays.
                if ( person == null )
                {
                    return;
                }

                await UpdatePersonAndNavigateAsync( person );
            }
            else if ( parameter is string errorMessage )
            {
                await ToastHelper.ShowToastAsync( errorMessage );
            }
        }

        /// <summary>
        /// Initiates the login process for a specific authentication provider. Unlike other similar
        /// methods, this method does not do any safety checks because it expects the caller to
        /// already know what it is doing.
        /// </summary>
        /// <param name="key">The key that identifies the external provider to use when authenticating.</param>
        private void InitiateExternalLogin( string key )
        {
            // Keys are the lowercase strings set in InitializeExternalAuthProviders; a key for a
            // provider that was not enabled finds nothing and the method quietly does nothing.
            var configuration = _externalProviders.FirstOrDefault( p => p.Key == key );

            if ( configuration == null )
            {
                return;
            }

            // The button is never added to the page; it exists only so its Command can start the
            // same flow a tapped button would, and so AuthenticatedCommand can receive the result.
            var loginButton = new ExternalLoginButton( configuration.Provider )
            {
                AuthenticatedCommand = new AsyncCommand( UpdateCurrentPersonWithAuthenticationInfoAsync )
            };

            loginButton.Command.Execute( null );
        }

        /// <summary>
        /// Performs login using the legacy API for older Rock versions.
        /// </summary>
        private async Task PerformLegacyLoginAsync()
        {
            var request = new RestRequest( "Mobile/Login", Method.POST );

            request.AddParameter( "Username", value: Username.Text );
            request.AddParameter( "Password", value: Password.Text );
            request.AddParameter( "Persisted", value: true );

            if ( AppState.Current.PersonalDeviceGuid.HasValue )
            {
                // Here the device guid goes in the query string, while username and password go as
                // request parameters.
                request.AddQueryParameter( "PersonalDeviceGuid", AppState.Current.PersonalDeviceGuid.Value.ToString() );
            }

            var response = await ApiClient.ExecuteAsync<Rock.Common.Mobile.MobilePerson>( request );

            // Only IsSuccessful is checked, so the message below covers both wrong credentials and
            // network or server failures.
            if ( response.IsSuccessful )
            {
                // Save the user's profile.
                await UpdatePersonAndNavigateAsync( response.Data );
            }
            else
            {
                ErrorMessage.Text = "Unable to login, your username or password may be incorrect.";
            }
        }

        /// <summary>
        /// Called when [keyboard shown].
        /// </summary>
        private void ScrollToBottom()
        {
            ScrollView
                .Dispatcher
                .DispatchDelayed( new TimeSpan( 10 ), async () =>
                {
                    // iOS scrolls to the content element; other platforms scroll to the content
                    // height.
                    if ( DeviceInfo.Platform == DevicePlatform.iOS )
                    {
                        await ScrollView.ScrollToAsync( ScrollView.Content, ScrollToPosition.End, true );
                    }
                    else
                    {
                        await ScrollView.ScrollToAsync( 0, ScrollView.Content.Height, true );
                    }
                } );
        }

        /// <summary>
        /// Called when [show register].
        /// </summary>
        /// <returns></returns>
        private async Task ShowRegisterAsync()
        {
            // Called only from the Register button, which exists only when RegistrationPageGuid
            // has a value, so the cast does not throw.
            await AppState.Current.NavigateToPage( this.GetXamPage(), ( System.Guid ) ViewModel.ConfigurationValues.RegistrationPageGuid, NavigateMode.Push );
        }

        /// <summary>
        /// Called when [show forgot password].
        /// </summary>
        /// <returns></returns>
        private async Task ShowForgotPasswordAsync()
        {
            await AppState.Current.NavigateToExternalBrowserAsync( ViewModel.ConfigurationValues.ForgotPasswordUrl );
        }

        /// <summary>
        /// Called when [cancel].
        /// </summary>
        /// <returns></returns>
        private async Task CancelAsync()
        {
            // Cancel uses the same cover sheet check as login, but when a cancel page is set it
            // does not pass the query string parameters along.
            if ( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
            else if ( ViewModel.ConfigurationValues.CancelPageGuid.HasValue )
            {
                await AppState.Current.NavigateToPage( this.GetXamPage(), ViewModel.ConfigurationValues.CancelPageGuid.Value, NavigateMode.Show );
            }
            else
            {
                await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
            }
        }

        /// <summary>
        /// Gets the login buttons.
        /// </summary>
        /// <returns>View that shows the various buttons for logging in.</returns>
        private View GetLoginButtons()
        {
            var stackPanel = new StackLayout().AddCssClass( "login-buttons spacing-8" );

            LoginButton = new Button
            {
                Text = "Login",
                Command = new AsyncCommand( LoginAsync ),
            }.AddCssClass( "btn btn-primary login-button" );

            stackPanel.Add( LoginButton );

            // Loop through the external authentication providers, if there are any available.
            // Build the user interface components and bind the logic that allows initiating
            // the authentication and processing the result when authentication has completed.
            foreach ( var externalProvider in _externalProviders )
            {
                var button = new ExternalLoginButton( externalProvider.Provider )
                {
                    Text = externalProvider.ButtonText,
                    AuthenticatedCommand = new AsyncCommand( UpdateCurrentPersonWithAuthenticationInfoAsync )
                };
                stackPanel.Add( button );
                button.AddCssClass( "btn btn-outline-primary" );
                button.AddCssClass( externalProvider.Key );
            }

            // Register, forgot password and cancel appear only when configured, so their
            // properties stay null otherwise.
            if ( ViewModel.ConfigurationValues.RegistrationPageGuid.HasValue )
            {
                RegisterButton = new Button
                {
                    Text = "Register",
                    Command = new AsyncCommand( ShowRegisterAsync )
                }.AddCssClass( "btn btn-default register-button" );

                RegisterButton.SetBinding( IsVisibleProperty, new Binding( nameof( KeyboardResponsiveView.KeyboardShown ), source: KeyboardResponsiveView, converter: new InverseBooleanConverter() ) );

                stackPanel.Add( RegisterButton );
            }

            if ( ViewModel.ConfigurationValues.ForgotPasswordUrl.IsNotNullOrWhiteSpace() )
            {
                ForgotPasswordButton = new Button
                {
                    Text = "Forgot Password",
                    Command = new AsyncCommand( ShowForgotPasswordAsync )
                }.AddCssClass( "btn btn-link forgot-password-button" );
                ForgotPasswordButton.SetBinding( IsVisibleProperty, new Binding( nameof( KeyboardResponsiveView.KeyboardShown ), source: KeyboardResponsiveView, converter: new InverseBooleanConverter() ) );

                stackPanel.Add( ForgotPasswordButton );
            }

            if ( ViewModel.ConfigurationValues.CancelPageGuid.HasValue )
            {
                CancelButton = new Button
                {
                    Text = "Cancel",
                    Command = new AsyncCommand( CancelAsync )
                }.AddCssClass( "btn btn-link cancel-button" );
                CancelButton.SetBinding( IsVisibleProperty, new Binding( nameof( KeyboardResponsiveView.KeyboardShown ), source: KeyboardResponsiveView, mode: BindingMode.OneWay, converter: new InverseBooleanConverter() ) );
                stackPanel.Add( CancelButton );
            }

            return stackPanel;
        }

        /// <summary>
        /// Gets the footer content.
        /// </summary>
        /// <returns>View that shows the footer content.</returns>
        private View GetFooterContent()
        {
            if ( ViewModel.ConfigurationValues.FooterContent.IsNotNullOrWhiteSpace() )
            {
                var mergeFields = LavaHelper.GetCommonMergeFields();
                var html = ViewModel.ConfigurationValues.FooterContent.ResolveMergeFields( mergeFields );
                var footerContent = new ContentView().WrapAndLoadFromXaml( html );
                // The footer is hidden while the keyboard is open so the pinned area does not
                // squeeze the form.
                footerContent.SetBinding( IsVisibleProperty, new Binding( nameof( KeyboardResponsiveView.KeyboardShown ), source: KeyboardResponsiveView, mode: BindingMode.OneWay, converter: new InverseBooleanConverter() ) );

                return footerContent;
            }
            else
            {
                return new ContentView();
            }
        }


        #endregion

    }
}
