namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines the container for the ViewModels in the onboarding process.
    /// </summary>
    public class OnboardingViewModel
    {
        /// <summary>
        /// Gets or sets the hello ViewModel.
        /// </summary>
        /// <value>
        /// The hello.
        /// </value>
        public OnboardingHelloViewModel Hello { get; set; }

        /// <summary>
        /// Gets or sets the code sent ViewModel.
        /// </summary>
        /// <value>
        /// The code sent.
        /// </value>
        public OnboardingCodeSentViewModel CodeSent { get; set; }

        /// <summary>
        /// Gets or sets the name ViewModel.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public OnboardingNameViewModel Name { get; set; }

        /// <summary>
        /// Gets or sets the personal information ViewModel.
        /// </summary>
        /// <value>
        /// The personal information.
        /// </value>
        public OnboardingPersonalInformationViewModel PersonalInformation { get; set; }

        /// <summary>
        /// Gets or sets the contact information ViewModel.
        /// </summary>
        /// <value>
        /// The contact information.
        /// </value>
        public OnboardingContactInformationViewModel ContactInformation { get; set; }

        /// <summary>
        /// Gets or sets the interests ViewModel.
        /// </summary>
        /// <value>
        /// The interests.
        /// </value>
        public OnboardingInterestsViewModel Interests { get; set; }

        /// <summary>
        /// Gets or sets the create login ViewModel.
        /// </summary>
        /// <value>
        /// The create login.
        /// </value>
        public OnboardingCreateLoginViewModel CreateLogin { get; set; }

        /// <summary>
        /// Gets or sets the notifications ViewModel.
        /// </summary>
        /// <value>
        /// The notifications.
        /// </value>
        public OnboardingNotificationsViewModel Notifications { get; set; }

        /// <summary>
        /// Gets or sets the campus ViewModel.
        /// </summary>
        /// <value>
        /// The campus.
        /// </value>
        public OnboardingCampusViewModel Campus { get; set; }
    }
}
