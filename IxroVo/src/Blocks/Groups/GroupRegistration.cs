/*
 * Builds a mobile group-registration form from options the server returns, then submits the people
 * entered back to the server. OnLoadAsync asks the server for registration options using the
 * page's GroupGuid query value. On success, ConfigureControls builds the registrant, optional
 * spouse and optional family-member controls, registers them with one shared validator, and the
 * spot limit is stored. The register button runs RegisterCommandAsync, which validates the form,
 * checks the head count against the spot limit and calls the Register action. ShowSuccessAsync
 * then either navigates to a result page or replaces the block with server-supplied XAML or a
 * default success notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Rock.Common.Mobile.Blocks.Groups.GroupRegistration;
using Rock.Common.Mobile.Enums;
using IxroVo;
using IxroVo.Blocks;
using IxroVo.Cms;
using IxroVo.ViewModels;
using IxroVo.Commands;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.Enums;

using CheckBox = IxroVo.Cms.CheckBox;

namespace IxroVo.Blocks.Groups
{
    [BlockTypeGuid( "8A42E4FA-9FE1-493C-B6D8-7A766D96E912" )]
    public class GroupRegistration : BlockBase<Rock.Common.Mobile.Blocks.Groups.GroupRegistration.Configuration, BlockViewModel<Rock.Common.Mobile.Blocks.Groups.GroupRegistration.Configuration>>
    {
        /// <summary>
        /// Holds the input controls for one person so the same layout serves both registrant and
        /// spouse; the email, phone and SMS controls stay null when configuration hides them.
        /// </summary>
        private class PersonFields
        {
            public FieldContainer Container { get; set; }

            public TextBox FirstNameField { get; set; }

            public TextBox LastNameField { get; set; }

            public TextBox EmailField { get; set; }

            public PhoneNumberBox MobilePhoneField { get; set; }
            /// <summary>
            /// Created only together with the mobile phone field, so it is null whenever the phone
            /// field is hidden.
            /// </summary>
            public CheckBox IsMessagingEnabledField { get; set; }
        }

        /// <summary>
        /// Shared by the registrant and spouse field sets, and rebuilt each time ConfigureControls
        /// runs.
        /// </summary>
        private Validator _validator;


        /// <summary>
        /// The field that will display any errors that came from the server.
        /// </summary>
        private NotificationBox _errorBox;

        /// <summary>
        /// Set by ConfigureControls before the register button exists; the register command reads
        /// its name fields without null checks.
        /// </summary>
        private PersonFields _personFields;

        /// <summary>
        /// Null unless the family option is Couples or CouplesAndFamilies, which is why the
        /// register command checks it before reading spouse names.
        /// </summary>
        private PersonFields _spouseFields;

        /// <summary>
        /// Null unless the option is Families and the server returned at least one family member.
        /// </summary>
        private SwitchList _familyMembersField;

        /// <summary>
        /// Spot limit from the registration options; when null, no local head-count check is made.
        /// </summary>
        private int? _availableSpots;

        /// <summary>
        /// Clears any earlier server error, then validates and builds the request from the
        /// controls. It enforces the spot limit locally, calls the Register block action, and
        /// routes the result to ShowSuccessAsync or the error box.
        /// </summary>
        private async Task RegisterCommandAsync()
        {
            _errorBox.Text = string.Empty;

            // Perform client side validation first.
            var validationResult = await _validator.ValidateAsync();

            // Invalid input returns before any server call and leaves the error box empty.
            if ( !validationResult.IsValid )
            {
                return;
            }

            // Email, phone and SMS use null-conditional reads because those controls are absent
            // when hidden; SMS then defaults to false.
            var person = new Rock.Common.Mobile.Blocks.Groups.GroupRegistration.PersonDetail
            {
                FirstName = _personFields.FirstNameField.Text,
                LastName = _personFields.LastNameField.Text,
                Email = _personFields.EmailField?.Text,
                MobilePhone = _personFields.MobilePhoneField?.PhoneNumber,
                IsMessagingEnabled = _personFields.IsMessagingEnabledField?.IsChecked ?? false
            };

            Rock.Common.Mobile.Blocks.Groups.GroupRegistration.PersonDetail spouse = null;
            // A spouse is sent only when both names are non-blank, so an optional spouse section
            // left empty, or with one name missing, sends null rather than a partial person.
            if ( _spouseFields != null && _spouseFields.FirstNameField.Text.IsNotNullOrWhiteSpace() && _spouseFields.LastNameField.Text.IsNotNullOrWhiteSpace() )
            {
                spouse = new Rock.Common.Mobile.Blocks.Groups.GroupRegistration.PersonDetail
                {
                    FirstName = _spouseFields.FirstNameField.Text,
                    LastName = _spouseFields.LastNameField.Text,
                    Email = _spouseFields.EmailField?.Text,
                    MobilePhone = _spouseFields.MobilePhoneField?.PhoneNumber,
                    IsMessagingEnabled = _spouseFields.IsMessagingEnabledField?.IsChecked ?? false
                };
            }

            List<Guid> familyMembers = null;
            if ( _familyMembersField != null )
            {
                // The selected values are the family members' Guid strings set in
                // ConfigureControls, converted back to Guids here.
                familyMembers = _familyMembersField.SelectedValues.Select( a => a.AsGuid() ).ToList();
            }

            if ( _availableSpots != null )
            {
                // Counts the registrant, one more for a spouse, and each selected family member; a
                // spouse and two children give 1 + 1 + 2 = 4, which is rejected when only 3 spots
                // remain.
                var totalSpots = 1 + (spouse != null ? 1 : 0) + (familyMembers != null ? familyMembers.Count : 0);

                if ( totalSpots > _availableSpots )
                {
                    _errorBox.Text = $"There are only {_availableSpots} spots available, please reduce the number of people.";
                    return;
                }
            }

            // GroupGuid comes from the page's query string and is sent as null when absent; spouse
            // and familyMembers may also be null.
            var parameters = new Dictionary<string, object>
            {
                ["groupGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( "GroupGuid", null ),
                ["person"] = person,
                ["spouse"] = spouse,
                ["familyMembers"] = familyMembers
            };

            // Call server.
            var response = await this.InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Groups.GroupRegistration.RegisterResult>( "Register", parameters );

            if ( response.IsSuccess )
            {
                await ShowSuccessAsync( response.Data );
            }
            else
            {
                // Falls back to a generic message when the server gives no error text.
                _errorBox.Text = response.ErrorMessage ?? "Unexpected response received from server.";
            }
        }

        /// <summary>
        /// A result page takes priority; otherwise the form is replaced by the server's XAML
        /// content, or by a default success notice when there is none.
        /// </summary>
        private async Task ShowSuccessAsync( Rock.Common.Mobile.Blocks.Groups.GroupRegistration.RegisterResult result )
        {
            if ( result.ResultPage.HasValue )
            {
                // Uses Replace mode and passes along the query parameters supplied in the result.
                await AppState.Current.NavigateToPage( this.GetXamPage(), result.ResultPage.Value, Enums.NavigateMode.Replace, result.ResultPageQueryParameters );
            }
            else
            {
                try
                {
                    var content = result.Content;

                    // Empty or whitespace content shows a fixed success notice instead of being
                    // parsed.
                    if ( content.IsNullOrWhiteSpace() )
                    {
                        Content = new NotificationBox
                        {
                            NotificationType = NotificationType.Success,
                            Text = "Registration successful."
                        };
                        return;
                    }

                    // Wrap our content in a ContentView element so we can try to deserialize it
                    // easier in case the content is actually a collection of elements. Without
                    // the wrapper, it would need a collection data type which would only exist
                    // on some platforms and set us up for failure on others.
                    content = content.WrapOuterXamlContent( "ContentView" );

                    var xaml = new ContentView();

                    // Handoff the processed XAML to our block content.
                    xaml.LoadFromXaml( content );

                    // Finally, set our content to be the content received from the server.
                    Content = xaml;
                }
                catch ( Exception e )
                {
                    // Any failure while wrapping or parsing the XAML is shown as an error notice
                    // in place of the block content rather than thrown.
                    Content = e.GetNotificationBox( "An error occurred trying to display this content." );
                }
            }
        }

        /// <summary>
        /// Fetches the registration options for the group named in the query string. The form is
        /// built only when this call succeeds; otherwise a warning replaces the block content and
        /// the register button never appears.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            var parameters = new Dictionary<string, object>
            {
                ["groupGuid"] = RockPageView.QueryStringParams.GetValueOrDefault( "GroupGuid", null )
            };

            var callbackResponse = await InvokeBlockActionAsync<Rock.Common.Mobile.Blocks.Groups.GroupRegistration.GetRegistrationOptionsResult>( "GetRegistrationOptions", parameters );

            if ( callbackResponse.IsSuccess )
            {
                ConfigureControls( callbackResponse.Data );
                // Stored after the controls are built; the register command can only run once the
                // button exists.
                _availableSpots = callbackResponse.Data.AvailableSpots;
            }
            else
            {
                Content = new NotificationBox
                {
                    NotificationType = NotificationType.Warning,
                    Text = callbackResponse.ErrorMessage ?? "Unexpected response received.",
                };
            }
        }

        /// <summary>
        /// Builds the form as a vertical stack in this order: your information, spouse, family
        /// members, validator, error box and register button. The stack then becomes the block
        /// content.
        /// </summary>
        private void ConfigureControls( Rock.Common.Mobile.Blocks.Groups.GroupRegistration.GetRegistrationOptionsResult options )
        {
            var stack = new StackLayout()
                .AddCssClass( "spacing-8" );

            // A fresh validator collects the text and phone controls from each CreatePersonFields
            // call.
            _validator = new Validator();

            // The registrant's fields are always required and are prefilled from options.Person
            // when it is present.
            _personFields = CreatePersonFields( options.Person, true, _validator );
            _personFields.Container.AddCssClass( "individual" );

            stack.Add( new Label { Text = "Your Information" }.AddCssClass( "h3 individual-title title1 bold text-interface-strongest" ) );
            stack.Add( _personFields.Container );

            if ( ViewModel.ConfigurationValues.FamilyOptions == Rock.Common.Mobile.Blocks.Groups.GroupRegistration.FamilyOption.Couples
                || ViewModel.ConfigurationValues.FamilyOptions == Rock.Common.Mobile.Blocks.Groups.GroupRegistration.FamilyOption.CouplesAndFamilies )
            {
                // Spouse names are required only under CouplesAndFamilies; under Couples they are
                // optional, and the register command drops a spouse whose names are blank.
                var isSpouseRequired = ViewModel.ConfigurationValues.FamilyOptions == Rock.Common.Mobile.Blocks.Groups.GroupRegistration.FamilyOption.CouplesAndFamilies;

                _spouseFields = CreatePersonFields( options.Spouse, isSpouseRequired, _validator );
                _spouseFields.Container.AddCssClass( "spouse" );

                stack.Add( new Label { Text = "Spouse" }.AddCssClass( "spouse-title mt-16 title1 bold text-interface-strongest" ) );
                stack.Add( _spouseFields.Container );
            }

            // Family selection appears only for the Families option; with no family members
            // returned, no switch list is created and the command sends null.
            if ( ViewModel.ConfigurationValues.FamilyOptions == Rock.Common.Mobile.Blocks.Groups.GroupRegistration.FamilyOption.Families
                 && options.FamilyMembers != null
                 && options.FamilyMembers.Count > 0 )
            {
                // Each option's value is the member's Guid string and its name is the full name,
                // which RegisterCommandAsync parses back into Guids.
                _familyMembersField = new SwitchList
                {
                    Options = options.FamilyMembers.Select( a => new Parameter
                    {
                        Value = a.Guid.ToString(),
                        Name = a.FullName
                    } ).ToList()
                };

                stack.Children.Add( new Label { Text = "Family Members" }.AddCssClass( "family-title" ) );
                stack.Children.Add( _familyMembersField );
            }

            stack.Children.Add( _validator );

            // Created empty; RegisterCommandAsync writes spot-limit and server errors into it.
            _errorBox = new NotificationBox
            {
                NotificationType = NotificationType.Warning,
            };

            stack.Children.Add( _errorBox );

            // The button runs RegisterCommandAsync through an AsyncCommand, triggering the whole
            // validate-and-submit flow.
            var button = new Button
            {
                Text = ViewModel.ConfigurationValues.RegisterButtonText,
                Command = new AsyncCommand( RegisterCommandAsync )
            }.AddCssClass( "btn btn-primary register-button" );
            stack.Children.Add( button );

            Content = stack;
        }

        /// <summary>
        /// Adds first and last name controls, plus email, mobile phone and SMS controls as
        /// configured, to one container. Each is prefilled from personDetail when that is not null,
        /// and every control except the SMS switch is registered with the given validator.
        /// </summary>
        private PersonFields CreatePersonFields( Rock.Common.Mobile.Blocks.Groups.GroupRegistration.PersonDetail personDetail, bool isRequired, Validator validator )
        {
            var fields = new PersonFields
            {
                Container = new FieldContainer
                {
                    FieldLayout = FieldLayout.Individual
                },
                FirstNameField = new TextBox
                {
                    Label = "First Name",
                    IsRequired = isRequired,
                    Text = personDetail?.FirstName
                }.AddCssClass( "first-name" )
            };

            fields.Container.Fields.Add( fields.FirstNameField );

            validator.ControlsToValidate.Add( fields.FirstNameField );

            fields.LastNameField = new TextBox
            {
                Label = "Last Name",
                IsRequired = isRequired,
                Text = personDetail?.LastName
            }.AddCssClass( "last-name" );

            fields.Container.Fields.Add( fields.LastNameField );

            validator.ControlsToValidate.Add( fields.LastNameField );

            // Email is required only when both the section and the email visibility are required,
            // so an optional spouse never has a required email.
            if ( ViewModel.ConfigurationValues.EmailAddressVisibility != VisibilityTriState.Hidden )
            {
                fields.EmailField = new EmailBox
                {
                    Label = "Email",
                    IsRequired = isRequired && ViewModel.ConfigurationValues.EmailAddressVisibility == VisibilityTriState.Required,
                    Text = personDetail?.Email
                }.AddCssClass( "email" );

                fields.Container.Fields.Add( fields.EmailField );

                validator.ControlsToValidate.Add( fields.EmailField );
            }

            // The phone follows the same rule: it is required only when isRequired is true and
            // visibility is Required.
            if ( ViewModel.ConfigurationValues.MobilePhoneVisibility != VisibilityTriState.Hidden )
            {
                fields.MobilePhoneField = new PhoneNumberBox
                {
                    Label = "Mobile Phone",
                    IsRequired = isRequired && ViewModel.ConfigurationValues.MobilePhoneVisibility == VisibilityTriState.Required,
                    PhoneNumber = personDetail?.MobilePhone
                }.AddCssClass( "mobile-phone" );

                fields.Container.Fields.Add( fields.MobilePhoneField );

                validator.ControlsToValidate.Add( fields.MobilePhoneField );

                // The SMS switch is added to the container but not registered with the validator.
                fields.IsMessagingEnabledField = new CheckBox
                {
                    Label = "Enable SMS",
                    IsChecked = personDetail?.IsMessagingEnabled ?? false,
                    EditStyle = CheckBoxStyle.Switch
                }.AddCssClass( "mobile-phone-messaging" );

                fields.Container.Fields.Add( fields.IsMessagingEnabledField );
            }

            // Email, phone and SMS stay null when their visibility is Hidden, which the register
            // command handles with null-conditional reads.
            return fields;
        }
    }
}
