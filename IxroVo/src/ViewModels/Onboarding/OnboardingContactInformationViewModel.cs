using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding contact information screen.
    /// </summary>
    public class OnboardingContactInformationViewModel : OnboardingViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.ContactInformation;

        /// <summary>
        /// Gets or sets the mobile number.
        /// </summary>
        /// <value>
        /// The mobile number.
        /// </value>
        public string MobilePhone
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mobile number is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mobile number is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobilePhoneVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mobile number is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mobile number is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobilePhoneRequired
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the mobile number is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mobile number is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobilePhoneEnabled
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string EmailAddress
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the email address is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the email address is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailAddressVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the email address is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the email address is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailAddressRequired
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the email address is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the email address is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailAddressEnabled
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingContactInformationViewModel"/> class.
        /// </summary>
        public OnboardingContactInformationViewModel()
        {
            Title = "Stay Connected";
            Subtitle = "Help us keep you in the loop by providing your contact information.";

            // At construction neither field is required yet, so Next starts enabled until a
            // required flag is set.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            // Only the required flags and the values are watched; changing visibility or enabled
            // flags does not recheck Next.
            if ( propertyName == nameof( IsEmailAddressRequired ) || propertyName == nameof( EmailAddress ) )
            {
                UpdateEnabledStates();
            }
            else if ( propertyName == nameof( IsMobilePhoneRequired ) || propertyName == nameof( MobilePhone ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            // A field that is not required never blocks Next. A required email only has to contain
            // '@', so "a@" passes while "user.example" fails. Only the phone is checked for
            // whitespace.
            IsNextButtonEnabled = ( !IsMobilePhoneRequired || MobilePhone.IsNotNullOrWhiteSpace() ) &&
                ( !IsEmailAddressRequired || ( EmailAddress != null && EmailAddress.Contains( '@' ) ) );
        }

        #endregion
    }
}
