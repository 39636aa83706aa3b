using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using CommunityToolkit.Maui.Markup;

using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

using Rock.Common.Mobile;
using Rock.Common.Mobile.Enums;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.RestServices;
using IxroVo.UI;
using IxroVo.UI.Effects;
using IxroVo.Utilities;

using DatePicker = IxroVo.Cms.DatePicker;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.Blocks
{
    /// <summary>
    /// Displays the profile details of the currently logged in user.
    /// </summary>
    [BlockTypeGuid("66B2B513-1C71-4E6B-B4BE-C4EF90E1899C")]
    public class ProfileDetails : BlockBase, ICoverSheetAware, IAttachedListener
    {
        #region Fields

        /// <summary>
        /// The person to be displayed.
        /// </summary>
        private MobilePerson _person;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the validation summary view.
        /// </summary>
        protected Validator ValidationSummaryView { get; private set; }

        /// <summary>
        /// Gets the first name field.
        /// </summary>
        protected TextBox tbFirstName { get; private set; }

        /// <summary>
        /// Gets the last name field.
        /// </summary>
        protected TextBox tbLastName { get; private set; }

        /// <summary>
        /// Gets the gender field.
        /// </summary>
        protected Picker pkGender { get; private set; }

        /// <summary>
        /// Gets the birth date field.
        /// </summary>
        protected DatePicker pkBirthDate { get; private set; }

        /// <summary>
        /// Gets the campus field.
        /// </summary>
        protected CampusPicker cpCampus { get; private set; }

        /// <summary>
        /// Gets the email field.
        /// </summary>
        protected EmailBox tbEmail { get; private set; }

        /// <summary>
        /// Gets the mobile phone field.
        /// </summary>
        protected TextBox tbMobilePhone { get; private set; }

        /// <summary>
        /// Gets the address field.
        /// </summary>
        protected Address acAddress { get; private set; }

        /// <summary>
        /// Gets the save button.
        /// </summary>
        protected Button btnSave { get; private set; }

        /// <summary>
        /// Gets the sign out button.
        /// </summary>
        protected Button SignOutButton { get; private set; }

        /// <summary>
        /// Gets the notification box.
        /// </summary>
        protected NotificationBox nbErrorMessage { get; private set; }

        /// <summary>
        /// The view model for this block.
        /// </summary>
        private InternalViewModel _viewModel = new InternalViewModel();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileDetails"/> class.
        /// </summary>
        public ProfileDetails()
        {
            Effects.Add( new OnAttachedListenerEffect() );

            Expands = true;
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override async Task OnLoadAsync()
        {
            // A PersonGuid in the page address takes precedence over the signed-in person, so this
            // screen can edit someone else. Without either one, nothing is built and the block
            // stays empty.
            if ( RockPageView.QueryStringParams?.GetValueOrNull( PageParameterKey.PersonGuid ).AsGuidOrNull() is var personGuid && personGuid.HasValue )
            {
                // Loaded from the server rather than from app state, because only the signed-in
                // person is held locally. A failed or unreadable response leaves _person null and
                // no controls are configured.
                _person = await GetMobilePersonAsync( personGuid.Value );
            }
            else if ( AppState.Current.CurrentPerson != null )
            {
                // Taken from the cached signed-in person without a server round trip; a later
                // change of the signed-in person reloads it from the server in
                // AppState_PropertyChanged.
                _person = AppState.Current.CurrentPerson.ToMobilePerson();
            }
            else
            {
                return;
            }

            if ( _person != null )
            {
                // ConfigureControls builds views, so it must run on the UI thread even when the
                // load finished on a background thread.
                await MainThread.InvokeOnMainThreadAsync( ConfigureControls );
            }
        }

        /// <inheritdoc/>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // The handler is attached while the block has a parent and removed when it is
            // detached, so the long-lived AppState does not keep a removed block alive or rebuild
            // its controls.
            if ( Parent != null )
            {
                AppState.Current.PropertyChanged += AppState_PropertyChanged;
            }
            else
            {
                AppState.Current.PropertyChanged -= AppState_PropertyChanged;
            }
        }

        /// <summary>
        /// Configures the controls after our person has been loaded.
        /// </summary>
        protected virtual void ConfigureControls()
        {
            // Also reached after sign-out, when _person has been cleared; the previous Content is
            // then left as it was.
            if ( _person == null )
            {
                return;
            }

            // A new validator is created on each rebuild so that controls from an earlier build
            // are not validated again. The Build methods add to it, so it must exist before they
            // are called.
            ValidationSummaryView = new Validator();

            var mainGrid = new Grid()
                .AddCssClass( "gap-row-24" );

            // Row 0 takes the remaining height for the fields, and row 1 sizes to the footer so
            // the buttons stay below them.
            mainGrid.RowDefinitions.Add( new RowDefinition
            {
                Height = new GridLength( 1, GridUnitType.Star )
            } );
            mainGrid.RowDefinitions.Add( new RowDefinition
            {
                Height = GridLength.Auto
            } );

            var stackLayout = new StackLayout()
                .AddCssClass( "spacing-24" );

            // Legacy style mode may not apply the spacing CSS class, so the same 24 unit spacing
            // is set directly.
            if ( ApplicationDetails.UseLegacyStyleMode() )
            {
                stackLayout.Spacing = 24;
            }

            mainGrid.Add( stackLayout, 0, 0 );

            var profileGroup = BuildProfileGroup();

            // A group with no enabled fields is left out so that no empty titled section appears.
            if ( profileGroup.Fields.Any() )
            {
                stackLayout.Add( profileGroup );
            }

            var contactInformationGroup = BuildContactInformationGroup();

            if ( contactInformationGroup.Fields.Any() )
            {
                stackLayout.Add( contactInformationGroup );
            }

            var addressGroup = BuildAddressGroup();

            if ( addressGroup.Fields.Any() )
            {
                stackLayout.Add( addressGroup );
            }

            var footerStackLayout = new StackLayout();

            mainGrid.Add( footerStackLayout, 0, 1 );

            footerStackLayout.Add( ValidationSummaryView );

            nbErrorMessage = new NotificationBox
            {
                NotificationType = NotificationType.Error
            };

            footerStackLayout.Add( nbErrorMessage );

            btnSave = new Button
                {
                    Text = "Save",
                    Command = new AsyncCommand( UpdatePersonAsync )
                }
                .AddCssClass( "btn btn-primary save-button" );

            footerStackLayout.Add( btnSave );

            // The save button is hidden while the block sits in a cover sheet, because the cover
            // sheet supplies its own Save through GetPrimaryActionButton instead.
            btnSave.SetBinding( IsVisibleProperty, new Binding( nameof( _viewModel.IsInCoverSheet ), mode: BindingMode.OneWay, converter: new InverseBooleanConverter(), source: _viewModel ) );

            SignOutButton = new Button
                {
                    Text = "Sign out",
                    Command = new AsyncCommand( SignOutAsync )
                }
                .AddCssClass( "btn btn-link sign-out-button" );

            footerStackLayout.Add( SignOutButton );

            Content = mainGrid;
        }

        /// <summary>
        /// Builds the default group for the profile information.
        /// </summary>
        /// <returns>An instance of <see cref="FieldContainer"/> that contains the default profile fields.</returns>
        protected virtual FieldContainer BuildProfileGroup()
        {
            var grp = new FieldContainer
            {
                Title = "Profile",
                FieldLayout = FieldLayout.Grouped
            };

            tbFirstName = new TextBox
                {
                    Text = _person.FirstName,
                    Label = "First Name",
                    IsRequired = true
                }
                .AddCssClass( "firstname" );

            grp.Fields.Add( tbFirstName );
            ValidationSummaryView.ControlsToValidate.Add( tbFirstName );

            tbLastName = new TextBox
                {
                    Text = _person.LastName,
                    Label = "Last Name",
                    IsRequired = true
                }
                .AddCssClass( "lastname" );

            grp.Fields.Add( tbLastName );
            ValidationSummaryView.ControlsToValidate.Add( tbLastName );

            // A missing or unreadable attribute is treated as Required, so gender is mandatory
            // unless it has been configured otherwise.
            var genderVisibility = GetAttributeValue( AttributeKeys.Gender, false ).ConvertToEnum<VisibilityTriState>( VisibilityTriState.Required );

            // The picker is always created, even when hidden, because UpdatePersonAsync reads
            // pkGender without a null check; a hidden picker still submits the person's existing
            // gender.
            pkGender = new Picker
                {
                    Label = "Gender",
                    IsRequired = genderVisibility == VisibilityTriState.Required
                }
                .AddCssClass( "gender" );
            // The blank first item lets no gender be selected. The values "1" and "2" are the
            // integers that are cast back to Gender when saving.
            pkGender.Items.Add( new PickerItem() );
            pkGender.Items.Add( new PickerItem( "Male", "1" ) );
            pkGender.Items.Add( new PickerItem( "Female", "2" ) );
            // Selection uses the Gender enum's integer value, which must match an item value above
            // for the current gender to appear selected.
            pkGender.SetSelection( _person.Gender.ConvertToInt() );

            // Only a visible picker is validated, so a hidden gender can never block saving even
            // if the Required rule applied.
            if ( genderVisibility != VisibilityTriState.Hidden )
            {
                grp.Fields.Add( pkGender );
                ValidationSummaryView.ControlsToValidate.Add( pkGender );
            }

            if ( GetAttributeValue( AttributeKeys.BirthDateShow, false ).AsBoolean() )
            {
                pkBirthDate = new DatePicker
                    {
                        Label = "Birth Date",
                        IsRequired = GetAttributeValue( AttributeKeys.BirthDateRequired, false ).AsBoolean()
                    }
                    .AddCssClass( "birthdate" );
                // A person with no birth date leaves the picker at its default and does not
                // receive a made-up date.
                if ( _person.BirthDate.HasValue )
                {
                    pkBirthDate.SelectedDate = _person.BirthDate.Value.DateTime;
                }

                grp.Fields.Add( pkBirthDate );
                ValidationSummaryView.ControlsToValidate.Add( pkBirthDate );
            }

            if ( GetAttributeValue( AttributeKeys.CampusShow, false ).AsBoolean() )
            {
                cpCampus = new CampusPicker
                    {
                        Label = "Campus",
                        IsRequired = GetAttributeValue( AttributeKeys.CampusRequired, false ).AsBoolean()
                    }
                    .AddCssClass( "campus" );
                cpCampus.SetSelection( _person.CampusGuid );

                grp.Fields.Add( cpCampus );
                ValidationSummaryView.ControlsToValidate.Add( cpCampus );
            }

            return grp;
        }

        /// <summary>
        /// Builds the default group for the contact information.
        /// </summary>
        /// <returns>An instance of <see cref="FieldContainer"/> that contains the default profile fields.</returns>
        protected virtual FieldContainer BuildContactInformationGroup()
        {
            var grp = new FieldContainer
            {
                Title = "Contact Information",
                FieldLayout = FieldLayout.Grouped
            };

            if ( GetAttributeValue( AttributeKeys.EmailShow, false ).AsBoolean() )
            {
                tbEmail = new EmailBox
                    {
                        Text = _person.Email,
                        Label = "Email",
                        IsRequired = GetAttributeValue( AttributeKeys.EmailRequired, false ).AsBoolean()
                    }
                    .AddCssClass( "email" );

                grp.Fields.Add( tbEmail );
                ValidationSummaryView.ControlsToValidate.Add( tbEmail );
            }

            if ( GetAttributeValue( AttributeKeys.MobilePhoneShow, false ).AsBoolean() )
            {
                tbMobilePhone = new TextBox
                    {
                        Text = _person.MobilePhone,
                        Label = "Mobile Phone",
                        Keyboard = Keyboard.Telephone,
                        IsRequired = GetAttributeValue( AttributeKeys.MobilePhoneRequired, false ).AsBoolean()
                    }
                    .AddCssClass( "mobile-phone" );

                grp.Fields.Add( tbMobilePhone );
                ValidationSummaryView.ControlsToValidate.Add( tbMobilePhone );
            }

            // Unlike the other groups, this one also hides itself when it is empty, which matters
            // for overrides that add it to the layout whatever it contains.
            grp.IsVisible = grp.Fields.Any();

            return grp;
        }

        /// <summary>
        /// Builds the default group for the address.
        /// </summary>
        /// <returns>An instance of <see cref="FieldContainer"/> that contains the default profile fields.</returns>
        protected virtual FieldContainer BuildAddressGroup()
        {
            var grp = new FieldContainer
            {
                Title = "Address",
                FieldLayout = FieldLayout.Individual
            };

            if ( GetAttributeValue( AttributeKeys.AddressShow, false ).AsBoolean() )
            {
                acAddress = new Address
                    {
                        SelectedAddress = _person.HomeAddress,
                        Label = "Address",
                        IsRequired = GetAttributeValue( AttributeKeys.AddressRequired, false ).AsBoolean()
                    }
                    .AddCssClass( "address" );

                grp.Fields.Add( acAddress );
                ValidationSummaryView.ControlsToValidate.Add( acAddress );
            }

            return grp;
        }

        /// <summary>
        /// Called when a property of the <see cref="AppState"/> is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AppState_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( AppState.CurrentPerson ) )
            {
                // If we were given a specific person to display then don't auto-update.
                if ( RockPageView.QueryStringParams?.GetValueOrNull( PageParameterKey.PersonGuid ).AsGuidOrNull() is var personGuid && personGuid.HasValue )
                {
                    return;
                }

                // PropertyChanged can be raised off the UI thread; the rebuild is posted to the
                // main thread, and the server fetch awaits inside the posted delegate.
                MainThread.BeginInvokeOnMainThread( async () =>
                {
                    if ( AppState.Current.CurrentPerson == null )
                    {
                        // After sign-out ConfigureControls returns early, so the old fields stay
                        // on screen but _person no longer refers to anyone.
                        _person = null;
                    }
                    else
                    {
                        _person = await GetMobilePersonAsync( AppState.Current.CurrentPerson.Guid );
                    }

                    ConfigureControls();
                } );
            }
        }

        /// <summary>
        /// Saves the values entered in the form to the person's profile.
        /// </summary>
        private async Task UpdatePersonAsync()
        {
            // Failures are shown by the validation summary, so nothing is sent to the server while
            // any required field is empty.
            var validationResult = ValidationSummaryView.Validate();

            if ( !validationResult.IsValid )
            {
                return;
            }

            try
            {
                // Fields that were not shown are null here and are sent as null. Gender falls back
                // to 0 when the blank item is selected.
                MobilePerson pendingPerson = new MobilePerson
                {
                    FirstName = tbFirstName.Text,
                    LastName = tbLastName.Text,
                    Gender = ( Gender ) ( pkGender.SelectedValueAsInt ?? 0 ),
                    BirthDate = pkBirthDate?.SelectedDate,
                    CampusGuid = cpCampus?.SelectedValueAsGuid,
                    Email = tbEmail?.Text,
                    MobilePhone = tbMobilePhone?.Text,
                    HomeAddress = acAddress?.SelectedAddress
                };

                // Editing someone named in the page address uses a separate action and shows a
                // toast, but it stays on the page and leaves app state alone, since the signed-in
                // person has not changed.
                if ( RockPageView.QueryStringParams?.GetValueOrNull( PageParameterKey.PersonGuid ).AsGuidOrNull() is var personGuid && personGuid.HasValue )
                {
                    var refreshedPerson = await InvokeBlockActionAsync<MobilePerson>( "UpdatePersonProfile", new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "profile", pendingPerson },
                        { "personGuid", personGuid.Value }
                    } );

                    // A response counts as success only when it both reports success and returns a
                    // person.
                    if ( refreshedPerson.Data != null && refreshedPerson.IsSuccess )
                    {
                        await ToastHelper.ShowToastAsync( "Successfully updated the profile." );
                    }
                    else
                    {
                        nbErrorMessage.Text = "Unable to update your profile.";
                    }

                    return;
                }

                // Saving the signed-in person's own profile takes a different server action.
                var updatedPerson = await ExecuteBlockActionAsync<MobilePerson>( "UpdateProfile", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "profile", pendingPerson }
                } );

                if ( updatedPerson != null )
                {
                    // The returned person replaces the cached signed-in person. This raises
                    // CurrentPerson changed, which makes this block reload and rebuild its
                    // controls.
                    AppState.Current.UpdateCurrentPerson( updatedPerson );

                    // Inside a cover sheet, saving closes the sheet; a full page is left for the
                    // homepage instead.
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
                    nbErrorMessage.Text = "Unable to update profile.";
                }
            }
            catch
            {
                // Any exception, from network failure to a missing control, ends up as this single
                // message; the exception itself is discarded.
                nbErrorMessage.Text = "Unable to update your profile.";
            }
        }

        /// <summary>
        /// Signs the current person out.
        /// </summary>
        /// <returns></returns>
        private async Task SignOutAsync()
        {
            // Clearing the current person raises CurrentPerson changed, so this block clears
            // _person before navigation away happens.
            AppState.Current.UpdateCurrentPerson( null );

            await AppState.Current.NavigateToHomepageAsync( this.GetXamPage() );
        }

        /// <summary>
        /// Gets the profile data for the specified person.
        /// </summary>
        /// <param name="personGuid">The unique identifier of the person to be retrieved.</param>
        /// <returns>The <see cref="MobilePerson" /> that was retrieved from the server.</returns>
        private async Task<MobilePerson> GetMobilePersonAsync( Guid personGuid )
        {
            var response = await ExecuteBlockActionAsync( "GetMobilePersonProfileDetails", new System.Collections.Generic.Dictionary<string, object>
            {
                ["PersonGuid"] = personGuid
            } );

            // A body that cannot be parsed gives null rather than throwing, and callers treat null
            // as "no person".
            return response.Content.FromJsonOrNull<MobilePerson>();
        }

        /// <summary>
        /// Used by the cover sheet in place of btnSave, which is hidden there; both buttons run the
        /// same save.
        /// </summary>
        public Button GetPrimaryActionButton()
        {
            return new Button
            {
                Text = "Save",
                Command = new AsyncCommand( UpdatePersonAsync )
            };
        }

        public Button GetSecondaryActionButton()
        {
            // The cover sheet shows no secondary action for this block.
            return null;
        }

        public void OnCoverSheetDismissed()
        {
        }

        #endregion

        /// <summary>
        /// The static class that defines the attribute keys used in this block.
        /// </summary>
        public static class AttributeKeys
        {
            /// <summary>
            /// Show the Birth Date field.
            /// </summary>
            public const string BirthDateShow = "BirthDateShow";

            /// <summary>
            /// Requires birth date.
            /// </summary>
            public const string BirthDateRequired = "BirthDateRequired";

            /// <summary>
            /// Show the campus field.
            /// </summary>
            public const string CampusShow = "CampusShow";

            /// <summary>
            /// Requires and shows the campus field.
            /// </summary>
            public const string CampusRequired = "CampusRequired";

            /// <summary>
            /// Show the Email address field.
            /// </summary>
            public const string EmailShow = "EmailShow";

            /// <summary>
            /// Requires an email be entered.
            /// </summary>
            public const string EmailRequired = "EmailRequired";

            /// <summary>
            /// The availability of the Gender field.
            /// </summary>
            public const string Gender = "Gender";

            /// <summary>
            /// Show the Mobile Phone field.
            /// </summary>
            public const string MobilePhoneShow = "MobilePhoneShow";

            /// <summary>
            /// Requires a Mobile Phone number be entered.
            /// </summary>
            public const string MobilePhoneRequired = "MobilePhoneRequired";

            /// <summary>
            /// Show the Address field.
            /// </summary>
            public const string AddressShow = "AddressShow";

            /// <summary>
            /// Requires Address be entered.
            /// </summary>
            public const string AddressRequired = "AddressRequired";
        }

        /// <summary>
        /// The static class that defines the query parameters available to be
        /// set on the page that will show this block.
        /// </summary>
        private static class PageParameterKey
        {
            /// <summary>
            /// A <see cref="Guid"/> of the person to display.
            /// </summary>
            public const string PersonGuid = "PersonGuid";
        }

        /// <summary>
        /// If the block's visual elements is permanently attached to a
        /// window then this will be called.
        /// </summary>
        public void OnAttachedToWindow()
        {
            // Captured only once the view is attached to a window, since before then the block
            // cannot tell whether a cover sheet contains it. The save button's visibility binding
            // follows this value.
            _viewModel.IsInCoverSheet = this.IsInCoverSheet();
        }

        /// <summary>
        /// If the block's visual elements is permanently detached from a
        /// window then this will be called.
        /// </summary>
        public void OnDetachedFromWindow()
        {
        }

        /// <summary>
        /// View model to bind to the view.
        /// </summary>
        class InternalViewModel : ViewModelBindableObject
        {
            /// <summary>
            /// Gets or sets a value indicating whether this instance is in cover sheet.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is in cover sheet; otherwise, <c>false</c>.
            /// </value>
            public bool IsInCoverSheet
            {
                get => GetValue<bool>();
                set => SetValue( value );
            }
        }
    }
}
