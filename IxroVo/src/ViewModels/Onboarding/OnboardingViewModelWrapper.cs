namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// The binding context of the onboarding screens: the block's own binding context and the
    /// view models of the screens.
    /// </summary>
    public class OnboardingViewModelWrapper
    {
        /// <summary>
        /// Gets the binding context of the block.
        /// </summary>
        public object Block { get; }

        /// <summary>
        /// Gets the view models of the onboarding screens.
        /// </summary>
        public OnboardingViewModel Onboarding { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingViewModelWrapper"/> class.
        /// </summary>
        /// <param name="block">The binding context of the block.</param>
        /// <param name="onboarding">The view models of the onboarding screens.</param>
        public OnboardingViewModelWrapper( object block, OnboardingViewModel onboarding )
        {
            Block = block;
            Onboarding = onboarding;
        }
    }
}
