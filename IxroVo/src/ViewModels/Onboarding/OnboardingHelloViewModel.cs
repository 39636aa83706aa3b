using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding hello screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingHelloViewModel : OnboardingViewModelBase
    {
        #region Events

        /// <summary>
        /// Occurs when show login has been invoked.
        /// </summary>
        public event AsyncEventHandler ShowLogin;

        /// <summary>
        /// Occurs when skip screen has been invoked.
        /// </summary>
        public event AsyncEventHandler SkipScreen;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.Hello;

        /// <summary>
        /// Gets or sets the mobile number.
        /// </summary>
        /// <value>
        /// The mobile number.
        /// </value>
        public string MobileNumber
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        public string Email
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the mobile number is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the mobile number is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsMobileNumberVisible
        {
            get => GetValue<bool>();
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the email address is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the email address is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailVisible
        {
            get => GetValue<bool>();
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the other login options are visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the other login options are visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsOtherLoginOptionsVisible
        {
            get => GetValue<bool>();
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the login button visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the login button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoginButtonVisible
        {
            get => GetValue<bool>();
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the skip button is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the skip button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSkipButtonVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether this instance is flip view flipped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is flip view flipped; otherwise, <c>false</c>.
        /// </value>
        public bool IsFlipViewFlipped
        {
            get => GetValue<bool>();
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether SMS is available as a login option.
        /// </summary>
        /// <value>
        ///   <c>true</c> if SMS is available as a login option; otherwise, <c>false</c>.
        /// </value>
        public bool IsSmsOptionAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether email is available as a login option.
        /// </summary>
        /// <value>
        ///   <c>true</c> if email is available as a login option; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmailOptionAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether login is available as an option.
        /// </summary>
        /// <value>
        ///   <c>true</c> if login is available as an option; otherwise, <c>false</c>.
        /// </value>
        public bool IsLoginOptionAvailable { get; }

        /// <summary>
        /// Gets the show email address command.
        /// </summary>
        /// <value>
        /// The show email address command.
        /// </value>
        public ICommand ShowEmailCommand { get; }

        /// <summary>
        /// Gets the show SMS command.
        /// </summary>
        /// <value>
        /// The show SMS command.
        /// </value>
        public ICommand ShowSmsCommand { get; }

        /// <summary>
        /// Gets the toggle flip view command.
        /// </summary>
        /// <value>
        /// The toggle flip view command.
        /// </value>
        public ICommand ToggleFlipViewCommand { get; }

        /// <summary>
        /// Gets the show login command.
        /// </summary>
        /// <value>
        /// The show login command.
        /// </value>
        public ICommand ShowLoginCommand { get; }

        /// <summary>
        /// Gets the skip screen command.
        /// </summary>
        /// <value>
        /// The skip screen command.
        /// </value>
        public ICommand SkipScreenCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingHelloViewModel"/> class.
        /// </summary>
        /// <param name="isSmsOptionAvailable">If set to <c>true</c> enables SMS as a login option.</param>
        /// <param name="isEmailOptionAvailable">if set to <c>true</c> enables email as a login option.</param>
        /// <param name="isLoginOptionAvailable">if set to <c>true</c> enables login as a process before signup.</param>
        public OnboardingHelloViewModel( bool isSmsOptionAvailable, bool isEmailOptionAvailable, bool isLoginOptionAvailable )
        {
            Title = "Hello!";
            Subtitle = "Welcome to the Rock Solid Church mobile app. Please sign-in so we can personalize your experience.";

            // These availability flags are fixed at construction; the visibility properties below
            // are what change as the user flips the view.
            IsSmsOptionAvailable = isSmsOptionAvailable;
            IsEmailOptionAvailable = isEmailOptionAvailable;
            IsLoginOptionAvailable = isLoginOptionAvailable;

            // If SMS option is not available then we want to immediately use the email address.
            if ( !isSmsOptionAvailable )
            {
                // With SMS unavailable the view flips at once to email, whether or not email is
                // available as an option.
                ToggleFlipView();
            }
            else
            {
                // With SMS available the mobile number entry is shown first and email is hidden.
                IsMobileNumberVisible = true;
                IsEmailVisible = false;
            }

            ShowLoginCommand = new AsyncCommand( async () => await ShowLogin.Raise( this, System.EventArgs.Empty ) );
            SkipScreenCommand = new AsyncCommand( async () => await SkipScreen.Raise( this, System.EventArgs.Empty ) );
            // A plain Command is enough because flipping the view does no async work.
            ToggleFlipViewCommand = new Command( ToggleFlipView );

            // Set after the flip so the login button follows the option passed in, apart from the
            // flip state.
            IsLoginButtonVisible = IsLoginOptionAvailable;

            // Needed even though the property setters above already trigger updates, because the
            // flip path never touches MobileNumber or Email and the final state must be computed
            // once everything is set.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( MobileNumber ) || propertyName == nameof( IsMobileNumberVisible ) )
            {
                UpdateEnabledStates();
            }
            else if ( propertyName == nameof( Email ) || propertyName == nameof( IsEmailVisible ) )
            {
                UpdateEnabledStates();
            }
            else if ( propertyName == nameof( IsLoginButtonVisible ) )
            {
                UpdateEnabledStates();
            }
        }

        /// <summary>
        /// Toggles the flip view to switch between mobile number and email address.
        /// </summary>
        private void ToggleFlipView()
        {
            // Flipping always sets both visibility flags so that exactly one of number and email
            // is shown at a time.
            IsFlipViewFlipped = !IsFlipViewFlipped;

            if ( IsFlipViewFlipped )
            {
                IsEmailVisible = true;
                IsMobileNumberVisible = false;
            }
            else
            {
                IsEmailVisible = false;
                IsMobileNumberVisible = true;
            }
        }

        /// <summary>
        /// Updates the enabled states of the commands.
        /// </summary>
        private void UpdateEnabledStates()
        {
            if ( !IsFlipViewFlipped )
            {
                // Checks only that the number is present; its format is not validated here.
                IsNextButtonEnabled = IsMobileNumberVisible && MobileNumber.IsNotNullOrWhiteSpace();
            }
            else
            {
                // An email only has to be non-blank and contain '@', for example "a@b" passes and
                // "ab" fails.
                IsNextButtonEnabled = IsEmailVisible && Email.IsNotNullOrWhiteSpace() && Email.Contains( '@' );
            }

            // The link to other login options appears only when both SMS and email are offered,
            // since with only one there is nothing to switch to.
            IsOtherLoginOptionsVisible = IsEmailOptionAvailable && IsSmsOptionAvailable;
        }

        #endregion
    }
}
