/*
 * Builds a mobile account-registration form whose fields, required flags and validation are driven
 * by block attributes, then submits it to the server. OnLoadAsync runs ConfigureControls on the
 * main thread. ConfigureControls calls the three Build*Group methods, which create every control
 * and assign the protected properties, and then registers only the displayed controls with
 * ValidationSummary. On Register, the form is validated and packed into AccountData. The server
 * version then picks either a dedicated register call, which can reply with a confirm-account
 * view, or a legacy action followed by a separate REST login. Every successful path stores the
 * returned person, then dismisses the enclosing cover sheet or navigates to the homepage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using IxroVo.Cms;
using IxroVo.RestServices;
using IxroVo.UI;

using DatePicker = IxroVo.Cms.DatePicker;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.Blocks;

/// <summary>
/// Block allowing a user to register for a new account.
/// </summary>
[BlockTypeGuid( "2A71FDA2-5204-418F-858E-693A1F4E9A49" )]
public class RegisterAccount : BlockBase
{
    #region State

    /// <summary>
    /// Holds the form that ConfigureConfirmAccount swapped out. The confirm view's cancel button
    /// puts this back, so the same form instance returns with its typed values and event handlers
    /// intact.
    /// </summary>
    private View _confirmAccountPreviousContent;

    /// <summary>
    /// Warning box in the confirm-account view. LoginButton_Clicked writes its failures here rather
    /// than to ErrorMessage, because the registration form is not on screen at that point.
    /// </summary>
    private NotificationBox _confirmAccountErrorMessage;

    #endregion

    #region Properties

    /// <summary>
    /// These properties are set by the Build*Group methods and must exist before ConfigureControls
    /// adds them to ValidationSummary. Every control is created even when hidden, so
    /// RegisterButton_Clicked can read all of them without null checks.
    /// </summary>
    protected TextBox Username { get; private set; }
    protected TextBox Password { get; private set; }
    protected TextBox ConfirmPassword { get; private set; }
    protected TextBox FirstName { get; private set; }
    protected TextBox LastName { get; private set; }
    protected Picker Gender { get; private set; }
    protected DatePicker BirthDate { get; private set; }
    protected CampusPicker Campus { get; private set; }
    protected TextBox Email { get; private set; }
    protected TextBox MobilePhone { get; private set; }
    protected Validator ValidationSummary { get; private set; }
    protected Button RegisterButton { get; private set; }
    protected NotificationBox ErrorMessage { get; private set; }
    protected Button CancelButton { get; private set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RegisterAccount"/> class.
    /// </summary>
    public RegisterAccount()
    {
        Expands = true;
    }

    #endregion

    #region Methods

    /// <inheritdoc/>
    protected override async Task OnLoadAsync()
    {
        // Building views and assigning Content touches UI objects, so the whole setup is
        // marshalled to the main thread and awaited.
        await MainThread.InvokeOnMainThreadAsync( ConfigureControls );
    }

    /// <summary>
    /// Configures the controls. Called on the main thread.
    /// </summary>
    protected virtual void ConfigureControls()
    {
        // Row 0 takes the remaining height for the field groups. Row 1 sizes to its content and
        // holds the validator, the error box and both buttons.
        var grid = new Grid().AddCssClass( "gap-row-24", true );
        grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Star } );
        grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

        var stack = new StackLayout().AddCssClass( "spacing-24", true );
        grid.Add( stack, 0, 0 );

        stack.Children.Add( BuildLoginGroup() );
        stack.Children.Add( BuildProfileGroup() );
        stack.Children.Add( BuildContactInformationGroup() );

        var errorStack = new StackLayout();
        grid.Add( errorStack, 0, 1 );

        // A control is validated only when its group actually shows it. Each condition below
        // repeats a show check from a builder, so a hidden field marked required (for example
        // BirthDateRequired true with BirthDateShow false) is never checked.
        ValidationSummary = new Validator();
        ValidationSummary.ControlsToValidate.Add( Username );
        ValidationSummary.ControlsToValidate.Add( Password );
        ValidationSummary.ControlsToValidate.Add( ConfirmPassword );
        ValidationSummary.ControlsToValidate.Add( FirstName );
        ValidationSummary.ControlsToValidate.Add( LastName );

        // A missing or non-integer Gender attribute counts as 2, the same default
        // BuildProfileGroup uses. With 0 the picker is hidden and not validated, with 2 it is
        // required, and any other value shows it as optional. Both places must keep the same
        // default to stay in sync.
        if ( ( GetAttributeValue( AttributeKeys.Gender ).AsIntegerOrNull() ?? 2 ) != 0 )
        {
            ValidationSummary.ControlsToValidate.Add( Gender );
        }

        if ( GetAttributeValue( AttributeKeys.BirthDateShow ).AsBoolean() )
        {
            ValidationSummary.ControlsToValidate.Add( BirthDate );
        }

        if ( GetAttributeValue( AttributeKeys.CampusShow ).AsBoolean() )
        {
            ValidationSummary.ControlsToValidate.Add( Campus );
        }

        if ( GetAttributeValue( AttributeKeys.EmailShow ).AsBoolean() )
        {
            ValidationSummary.ControlsToValidate.Add( Email );
        }

        if ( GetAttributeValue( AttributeKeys.MobilePhoneShow ).AsBoolean() )
        {
            ValidationSummary.ControlsToValidate.Add( MobilePhone );
        }

        errorStack.Children.Add( ValidationSummary );

        ErrorMessage = new NotificationBox { NotificationType = NotificationType.Error };
        errorStack.Children.Add( ErrorMessage );

        RegisterButton = new Button { Text = "Register" }.AddCssClass( "btn btn-primary register-button", true );
        RegisterButton.Clicked += RegisterButton_Clicked;
        errorStack.Children.Add( RegisterButton );

        CancelButton = new Button { Text = "Cancel" }.AddCssClass( "btn btn-link cancel-button", true );
        CancelButton.Clicked += CancelButton_Clicked;
        errorStack.Children.Add( CancelButton );

        Content = grid;
    }

    /// <summary>
    /// Configures the controls when confirming an account is needed. Called on the main thread.
    /// </summary>
    /// <param name="message">The message to be displayed to the user.</param>
    protected virtual void ConfigureConfirmAccount( string message )
    {
        // Saved before Content is replaced, because the cancel handler below needs it to restore
        // the form.
        _confirmAccountPreviousContent = Content;

        var stack = new StackLayout();
        stack.AddCssClass( "confirm-account", true );

        _confirmAccountErrorMessage = new NotificationBox
        {
            NotificationType = NotificationType.Warning,
            Text = message
        };
        stack.Children.Add( _confirmAccountErrorMessage );

        var loginButton = new Button { Text = "Login" }.AddCssClass( "btn btn-primary login-button", true );
        loginButton.Clicked += LoginButton_Clicked;
        stack.Children.Add( loginButton );

        var cancelButton = new Button { Text = "Cancel" }.AddCssClass( "btn btn-link cancel-button", true );
        // Cancel only restores the saved form. It does not navigate away, so the user can edit the
        // fields and register again.
        cancelButton.Clicked += ( sender, e ) => Content = _confirmAccountPreviousContent;
        stack.Children.Add( cancelButton );

        Content = stack;
    }

    /// <summary>
    /// Builds the login fields group.
    /// </summary>
    /// <returns>An instance of <see cref="FieldContainer"/> containing the controls <see cref="Username"/>, <see cref="Password"/> and <see cref="ConfirmPassword"/>.</returns>
    protected virtual FieldContainer BuildLoginGroup()
    {
        var fields = new FieldContainer
        {
            Title = "Login",
            FieldLayout = FieldLayout.Grouped
        };

        Username = new TextBox
        {
            Label = "Username",
            IsRequired = true
        }.AddCssClass( "username", true );
        fields.Fields.Add( Username );

        Password = new TextBox
        {
            Label = "Password",
            IsPassword = true,
            IsRequired = true
        }.AddCssClass( "password", true );
        fields.Fields.Add( Password );

        ConfirmPassword = new TextBox
        {
            Label = "Confirm",
            IsPassword = true,
            IsRequired = true
        }.AddCssClass( "confirm", true );
        fields.Fields.Add( ConfirmPassword );

        return fields;
    }

    /// <summary>
    /// Builds the profile group.
    /// </summary>
    /// <returns>An instance of <see cref="FieldContainer"/> containing the controls <see cref="FirstName"/>, <see cref="LastName"/>, <see cref="Gender"/>, <see cref="BirthDate"/> and <see cref="Campus"/>.</returns>
    protected virtual FieldContainer BuildProfileGroup()
    {
        var fields = new FieldContainer
        {
            Title = "Profile",
            FieldLayout = FieldLayout.Grouped
        };

        FirstName = new TextBox
        {
            Label = "First Name",
            IsRequired = true
        }.AddCssClass( "firstname", true );
        fields.Fields.Add( FirstName );

        LastName = new TextBox
        {
            Label = "Last Name",
            IsRequired = true
        }.AddCssClass( "lastname", true );
        fields.Fields.Add( LastName );

        // Read separately from ConfigureControls, but with the same fallback of 2 so that the
        // required flag and the validation membership agree.
        var genderValue = GetAttributeValue( AttributeKeys.Gender ).AsIntegerOrNull() ?? 2;

        Gender = new Picker
        {
            Label = "Gender",
            IsRequired = genderValue == 2
        }.AddCssClass( "gender", true );
        // The empty first item is preselected, so no gender is chosen until the user picks one.
        // Male and Female carry the values "1" and "2"; RegisterButton_Clicked reads these through
        // SelectedValueAsInt and sends 0 when nothing is chosen.
        Gender.Items.Add( new PickerItem() );
        Gender.Items.Add( new PickerItem( "Male", "1" ) );
        Gender.Items.Add( new PickerItem( "Female", "2" ) );
        Gender.SelectedIndex = 0;
        if ( genderValue != 0 )
        {
            fields.Fields.Add( Gender );
        }

        BirthDate = new DatePicker
        {
            Label = "Birth Date",
            IsRequired = GetAttributeValue( AttributeKeys.BirthDateRequired ).AsBoolean()
        }.AddCssClass( "birthdate", true );
        if ( GetAttributeValue( AttributeKeys.BirthDateShow ).AsBoolean() )
        {
            fields.Fields.Add( BirthDate );
        }

        Campus = new CampusPicker
        {
            Label = "Campus",
            IsRequired = GetAttributeValue( AttributeKeys.CampusRequired ).AsBoolean()
        }.AddCssClass( "campus", true );
        // With exactly two items the second is preselected, for example index 1 of [item0, item1].
        // With any other count selection starts at index 0.
        Campus.SelectedIndex = Campus.Items.Count == 2 ? 1 : 0;
        if ( GetAttributeValue( AttributeKeys.CampusShow ).AsBoolean() )
        {
            fields.Fields.Add( Campus );
        }

        return fields;
    }

    /// <summary>
    /// Builds the contact information group.
    /// </summary>
    /// <returns>An instance of <see cref="FieldContainer"/> containing the controls <see cref="Email"/> and <see cref="MobilePhone"/>.</returns>
    protected virtual FieldContainer BuildContactInformationGroup()
    {
        var fields = new FieldContainer
        {
            Title = "Contact Information",
            FieldLayout = FieldLayout.Grouped
        };

        // An EmailBox is stored in the TextBox-typed Email property, so it is read the same way as
        // the other text fields.
        Email = new EmailBox
        {
            Label = "Email",
            IsRequired = GetAttributeValue( AttributeKeys.EmailRequired ).AsBoolean()
        }.AddCssClass( "email", true );
        if ( GetAttributeValue( AttributeKeys.EmailShow ).AsBoolean() )
        {
            fields.Fields.Add( Email );
        }

        MobilePhone = new TextBox
        {
            Label = "Mobile Phone",
            IsRequired = GetAttributeValue( AttributeKeys.MobilePhoneRequired ).AsBoolean(),
            Keyboard = Keyboard.Telephone
        }.AddCssClass( "mobile-phone", true );
        if ( GetAttributeValue( AttributeKeys.MobilePhoneShow ).AsBoolean() )
        {
            fields.Fields.Add( MobilePhone );
        }

        // Only display the contact information group if there are any fields displayed.
        fields.IsVisible = fields.Fields.Any();

        return fields;
    }

    /// <summary>
    /// Performs legacy user registration. This is used for servers that don't support
    /// direct RegisterUser calls.
    /// </summary>
    /// <param name="account">The account.</param>
    private async Task PerformLegacyRegisterUserAsync( Rock.Common.Mobile.Blocks.RegisterAccount.AccountData account )
    {
        // The older server action returns no typed result, so the only thing checked is whether
        // the HTTP response succeeded.
        var response = await ExecuteBlockActionAsync( "RegisterUser", new Dictionary<string, object>
        {
            { "Account", account }
        } );

        if ( !response.IsSuccessful )
        {
            // The failure body is parsed as an HttpError when possible. If it is not one, or has
            // no message, a generic text is shown instead.
            var error = HttpError.FromJsonOrNull( response.Content );

            ErrorMessage.Text = error?.Message ?? "Unexpected error attempting to create your account.";
            return;
        }

        // Login to retrieve the person.
        var loginRequest = new RestSharp.RestRequest( "Mobile/Login", RestSharp.Method.POST );
        loginRequest.AddParameter( "Username", account.Username );
        loginRequest.AddParameter( "Password", account.Password );
        loginRequest.AddParameter( "Persisted", true );

        var loginResponse = await ApiClient.ExecuteAsync<Rock.Common.Mobile.MobilePerson>( loginRequest );

        if ( loginResponse.IsSuccessful )
        {
            AppState.Current.UpdateCurrentPerson( loginResponse.Data );

            if ( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
            else
            {
                await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
            }
        }
        else
        {
            // At this point the account already exists and only the automatic login failed, which
            // this message reflects.
            ErrorMessage.Text = "Unexpected error attempting to login after account creation.";
        }
    }

    /// <summary>
    /// Performs Rock 13 compatible user registration. This uses a dedicated REST call.
    /// </summary>
    /// <param name="account">The account.</param>
    private async Task PerformRockV13RegisterUserAsync( Rock.Common.Mobile.Blocks.RegisterAccount.AccountData account )
    {
        var data = new Dictionary<string, object>
        {
            ["account"] = account,
            ["supportsLogin"] = true
        };

        // The device GUID is included only when the app has one; otherwise the key is left out
        // entirely.
        if ( AppState.Current.PersonalDeviceGuid.HasValue )
        {
            data["personalDeviceGuid"] = AppState.Current.PersonalDeviceGuid.Value.ToString();
        }

        var response = await InvokeBlockActionAsync<RegisterUserResult>( "RegisterUser", data );

        // Success needs both a successful call and a returned Person. A successful reply without a
        // person falls through to the error branch below.
        if ( response.IsSuccess && response.Data?.Person != null )
        {
            AppState.Current.UpdateCurrentPerson( response.Data.Person );

            if ( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
            else
            {
                await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
            }
        }
        else
        {
            // Error code 1 replaces the form with the confirm-account view and shows the server's
            // message there. Any other failure is shown inline under the form, with a fallback
            // text when the server sends no message.
            if ( response.ErrorCode == 1 )
            {
                ConfigureConfirmAccount( response.ErrorMessage );
            }
            else
            {
                ErrorMessage.Text = response.ErrorMessage ?? "Unexpected error attempting to create your account.";
            }
        }
    }

    #endregion

    #region Event Handlers

    private async void RegisterButton_Clicked( object sender, EventArgs e )
    {
        // Disabled to block repeat submissions while the requests are awaited. The finally block
        // re-enables it on every exit, including the early returns below and exceptions.
        RegisterButton.IsEnabled = false;

        try
        {
            // Checks only the controls registered in ConfigureControls, so hidden fields never
            // block submission.
            if ( !ValidationSummary.Validate().IsValid )
            {
                return;
            }

            // Runs after validation, so the required password boxes have already been checked. The
            // two values are compared exactly as typed.
            if ( Password.Text != ConfirmPassword.Text )
            {
                ErrorMessage.Text = "Passwords do not match.";
                return;
            }

            // Hidden controls are still read, so their untouched defaults are sent as well. For
            // example, an unselected gender becomes 0.
            var account = new Rock.Common.Mobile.Blocks.RegisterAccount.AccountData
            {
                Username = Username.Text,
                Password = Password.Text,
                FirstName = FirstName.Text,
                LastName = LastName.Text,
                Gender = Gender.SelectedValueAsInt ?? 0,
                BirthDate = BirthDate.SelectedDate,
                Campus = Campus.SelectedValueAsGuid,
                Email = Email.Text,
                MobilePhone = MobilePhone.Text
            };

            if ( AppState.Current.RockServerVersion >= new Version( 1, 13, 0, 24 ) )
            {
                await PerformRockV13RegisterUserAsync( account );
            }
            else
            {
                await PerformLegacyRegisterUserAsync( account );
            }
        }
        finally
        {
            RegisterButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// Both navigation tasks are started with a discard and not awaited, because this handler is
    /// synchronous.
    /// </summary>
    private void CancelButton_Clicked( object sender, EventArgs e )
    {
        if ( this.IsInCoverSheet() )
        {
            _ = CoverSheetHelper.DismissClosestCoverSheetAsync( this );
        }
        else
        {
            _ = AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
        }
    }

    /// <summary>
    /// Signs in with the credentials still held in the form controls, which survive because the
    /// form was only swapped out of Content, not discarded.
    /// </summary>
    private async void LoginButton_Clicked( object sender, EventArgs e )
    {
        var data = new Dictionary<string, object>
        {
            ["username"] = Username.Text,
            ["password"] = Password.Text,
            ["rememberMe"] = true
        };

        if ( AppState.Current.PersonalDeviceGuid.HasValue )
        {
            data.Add( "PersonalDeviceGuid", AppState.Current.PersonalDeviceGuid.Value.ToString() );
        }

        // Goes through the block action rather than the REST login endpoint used on the legacy
        // path, and passes rememberMe as true.
        var response = await InvokeBlockActionAsync<MobileLoginResult>( "MobileLogin", data );

        if ( response.IsSuccess && response.Data?.Person != null )
        {
            AppState.Current.UpdateCurrentPerson( response.Data.Person );

            if ( this.IsInCoverSheet() )
            {
                await CoverSheetHelper.DismissClosestCoverSheetAsync( this );
            }
            else
            {
                await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
            }
        }
        else
        {
            // Errors go to the confirm view's warning box, since that view is the one currently
            // displayed.
            _confirmAccountErrorMessage.Text = response.ErrorMessage ?? "Unable to login, your username or password may be incorrect.";
        }
    }

    #endregion

    #region Support Classes

    /// <summary>
    /// Shape used to deserialize the RegisterUser action's data. Only Person is read, and a null
    /// Person is treated as failure.
    /// </summary>
    private class RegisterUserResult
    {
        public Rock.Common.Mobile.MobilePerson Person { get; set; }
    }

    /// <summary>
    /// Shape used to deserialize the MobileLogin action's data. As with registration, a missing
    /// Person means the login failed.
    /// </summary>
    private class MobileLoginResult
    {
        public Rock.Common.Mobile.MobilePerson Person { get; set; }
    }

    #endregion

    #region Configuration Keys

    /// <summary>
    /// Keys passed to GetAttributeValue. The Show keys decide whether a field is displayed and
    /// validated, and the Required keys set its IsRequired flag. Gender is a single integer setting
    /// instead of a show/required pair.
    /// </summary>
    public static class AttributeKeys
    {
        public const string BirthDateShow = "BirthDateShow";
        public const string BirthDateRequired = "BirthDateRequired";
        public const string CampusShow = "CampusShow";
        public const string CampusRequired = "CampusRequired";
        public const string EmailShow = "EmailShow";
        public const string EmailRequired = "EmailRequired";
        public const string Gender = "Gender";
        public const string MobilePhoneShow = "MobilePhoneShow";
        public const string MobilePhoneRequired = "MobilePhoneRequired";
    }

    #endregion
}
