using Rock.Common.Mobile.Blocks.Security.OnboardPerson;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding code sent screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingCodeSentViewModel : OnboardingViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.CodeSent;

        /// <summary>
        /// Gets or sets the verification code the user enter.
        /// </summary>
        /// <value>
        /// The verification code.
        /// </value>
        public string VerificationCode
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingCodeSentViewModel"/> class.
        /// </summary>
        public OnboardingCodeSentViewModel()
        {
            Title = "Code Sent...";
            Subtitle = "You should be receiving a verification code from us shortly. When it arrives type or paste it below.";

            // Starts with Next disabled because no code has been entered yet.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( VerificationCode ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            // Only an exact length of six counts; a null code, five characters or seven characters
            // all keep Next disabled. Characters are not checked, so six spaces pass.
            IsNextButtonEnabled = VerificationCode != null && VerificationCode.Length == 6;
        }

        #endregion
    }
}
