using System.Collections.Generic;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Cms;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding interests screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingInterestsViewModel : OnboardingViewModelBase
    {
        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.Interests;

        /// <summary>
        /// Gets or sets the available topic areas.
        /// </summary>
        /// <value>
        /// The topic areas.
        /// </value>
        public IList<InterestTopic> TopicAreas
        {
            // The topics are set by the owner; this screen never disables Next, so picking no
            // topic is allowed.
            get => GetValue<IList<InterestTopic>>();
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

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingInterestsViewModel"/> class.
        /// </summary>
        public OnboardingInterestsViewModel()
        {
            // There is no validation here, so Next keeps its base default.
            Title = "Topics Of Interest";
            Subtitle = "What topics are you most interested in.";
        }

        #endregion
    }
}
