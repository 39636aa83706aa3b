using Rock.Common.Mobile.Blocks.Security.OnboardPerson;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding name screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingNameViewModel : OnboardingViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.Name;

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>
        /// The first name.
        /// </value>
        public string FirstName
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>
        /// The last name.
        /// </value>
        public string LastName
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingNameViewModel"/> class.
        /// </summary>
        public OnboardingNameViewModel()
        {
            Title = "Let's Get to Know You";
            Subtitle = "To maximize your experience we’d like to know a little about you.";

            // Starts with Next disabled until both names are entered.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( FirstName ) || propertyName == nameof( LastName ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            // Both names are required; a name made only of whitespace counts as empty.
            IsNextButtonEnabled = FirstName.IsNotNullOrWhiteSpace() && LastName.IsNotNullOrWhiteSpace();
        }

        #endregion
    }
}
