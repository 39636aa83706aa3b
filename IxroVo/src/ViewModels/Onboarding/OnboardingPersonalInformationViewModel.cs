using System;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using Rock.Common.Mobile.Enums;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding personal information screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingPersonalInformationViewModel : OnboardingViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.PersonalInformation;

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        public Gender? Gender
        {
            get => GetValue<Gender?>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the gender is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the gender is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsGenderVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the gender is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the gender is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsGenderRequired
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the birth date.
        /// </summary>
        /// <value>
        /// The birth date.
        /// </value>
        public DateTime? BirthDate
        {
            get => GetValue<DateTime?>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the birth date is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the birth date is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsBirthDateVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the birth date is required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the birth date is required; otherwise, <c>false</c>.
        /// </value>
        public bool IsBirthDateRequired
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingPersonalInformationViewModel"/> class.
        /// </summary>
        public OnboardingPersonalInformationViewModel()
        {
            Title = "Tell Us More";
            Subtitle = "The more we know the more we can tailor our ministry to you.";

            // Nothing is required at construction, so Next starts enabled.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( IsGenderRequired ) || propertyName == nameof( Gender ) )
            {
                UpdateEnabledStates();
            }
            else if ( propertyName == nameof( IsBirthDateRequired ) || propertyName == nameof( BirthDate ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            bool isEnabled = true;

            // A missing required gender disables Next and skips the birth date check, since the
            // result is already false.
            if ( IsGenderRequired && !Gender.HasValue )
            {
                isEnabled = false;
            }
            else if ( IsBirthDateRequired )
            {
                // When gender is present or not required, a required birth date decides the
                // result; for example gender set and no birth date gives false.
                isEnabled = BirthDate.HasValue;
            }

            IsNextButtonEnabled = isEnabled;
        }

        #endregion
    }
}
