using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding notifications screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingNotificationsViewModel : OnboardingViewModelBase
    {
        /// <summary>
        /// Raised by EnableNotificationsCommand; the owner of this view model handles the platform
        /// request and can fill in Token.
        /// </summary>
        public event AsyncEventHandler EnableNotifications;

        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.Notifications;

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        public string Token
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the back button is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the back button is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsBackButtonVisible
        {
            get => GetValue<bool>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets the enable notifications command.
        /// </summary>
        /// <value>
        /// The enable notifications command.
        /// </value>
        public ICommand EnableNotificationsCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingNotificationsViewModel"/> class.
        /// </summary>
        public OnboardingNotificationsViewModel()
        {
            Title = "Enable Notifications";
            Subtitle = "We’d like to keep you in the loop with important alerts and notifications.";

            // Nothing here changes Next, so the screen can be passed whether or not notifications
            // are enabled.
            EnableNotificationsCommand = new AsyncCommand( async () => await EnableNotifications.Raise( this, System.EventArgs.Empty ) );
        }

        #endregion
    }
}
