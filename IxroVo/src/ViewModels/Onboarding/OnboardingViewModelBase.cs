using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using System.Windows.Input;

using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// The values every onboarding screen shows: its title, subtitle and buttons.
    /// </summary>
    public abstract class OnboardingViewModelBase : ViewModelBindableObject
    {
        /// <summary>
        /// Occurs when the person moves on to the next screen.
        /// </summary>
        public event AsyncEventHandler NextScreen;

        /// <summary>
        /// Occurs when the person goes back to the previous screen.
        /// </summary>
        public event AsyncEventHandler BackScreen;

        /// <summary>
        /// Gets the onboarding screen this view model belongs to.
        /// </summary>
        public abstract OnboardScreen Screen { get; }

        /// <summary>
        /// Gets or sets the title of the screen.
        /// </summary>
        public string Title
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the text below the title.
        /// </summary>
        public string Subtitle
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets a value indicating whether the next button can be tapped.
        /// </summary>
        public bool IsNextButtonEnabled
        {
            get => GetValue<bool>();
            set
            {
                SetValue( value );
                ( NextScreenCommand as AsyncCommand )?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the text of the next button.
        /// </summary>
        public string NextButtonText
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the custom header shown above the screen.
        /// </summary>
        public View HeaderView
        {
            get => GetValue<View>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the error from the last request, or <c>null</c>.
        /// </summary>
        public string ErrorMessage
        {
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets the command that raises <see cref="NextScreen"/> while <see cref="IsNextButtonEnabled"/> is set.
        /// </summary>
        public ICommand NextScreenCommand { get; }

        /// <summary>
        /// Gets the command that raises <see cref="BackScreen"/>.
        /// </summary>
        public ICommand BackScreenCommand { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingViewModelBase"/> class.
        /// </summary>
        protected OnboardingViewModelBase()
        {
            NextButtonText = "Next";
            IsNextButtonEnabled = true;
            NextScreenCommand = new AsyncCommand( () => NextScreen.Raise( this, EventArgs.Empty ), _ => IsNextButtonEnabled );
            BackScreenCommand = new AsyncCommand( () => BackScreen.Raise( this, EventArgs.Empty ) );
        }
    }
}
