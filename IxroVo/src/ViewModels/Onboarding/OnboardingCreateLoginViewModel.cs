using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding create login screen.
    /// </summary>
    public class OnboardingCreateLoginViewModel : OnboardingViewModelBase
    {
        #region Events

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
        public override OnboardScreen Screen => OnboardScreen.CreateLogin;

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        public string Username
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Password the use entered
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether the password is revealed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the password is revealed; otherwise, <c>false</c>.
        /// </value>
        public bool IsPasswordRevealed
        {
            get => GetValue<bool>();
            // Only the show and hide commands change this, so the view cannot reveal the password
            // by binding.
            private set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the skip button is visible.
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
        /// Gets the skip screen command.
        /// </summary>
        /// <value>
        /// The skip screen command.
        /// </value>
        public ICommand SkipScreenCommand { get; }

        /// <summary>
        /// Gets the show password command.
        /// </summary>
        /// <value>
        /// The show password command.
        /// </value>
        public ICommand ShowPasswordCommand { get; }

        /// <summary>
        /// Gets the hide password command.
        /// </summary>
        /// <value>
        /// The hide password command.
        /// </value>
        public ICommand HidePasswordCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingCreateLoginViewModel"/> class.
        /// </summary>
        public OnboardingCreateLoginViewModel()
        {
            Title = "Create Login";
            Subtitle = "Create a login to help signing in quicker in the future.";

            SkipScreenCommand = new AsyncCommand( async () => await SkipScreen.Raise( this, System.EventArgs.Empty ) );
            // Reveal and hide are separate commands rather than one toggle, so a view can bind a
            // press and a release to them.
            ShowPasswordCommand = new Command( () => IsPasswordRevealed = true );
            HidePasswordCommand = new Command( () => IsPasswordRevealed = false );

            // Starts with Next disabled because both fields are empty.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( Username ) || propertyName == nameof( Password ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            // Whitespace-only input counts as empty, so "  " in either field keeps Next disabled.
            // Password strength is not checked here.
            IsNextButtonEnabled = Username.IsNotNullOrWhiteSpace() && Password.IsNotNullOrWhiteSpace();
        }

        #endregion
    }
}
