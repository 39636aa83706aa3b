using System.Collections.Generic;
using System.Windows.Input;
using Rock.Common.Mobile.Blocks.Security.OnboardPerson;
using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.Utilities;

namespace IxroVo.ViewModels.Onboarding
{
    /// <summary>
    /// Defines a ViewModel for the onboarding campus screen.
    /// </summary>
    /// <seealso cref="OnboardingViewModelBase" />
    public class OnboardingCampusViewModel : OnboardingViewModelBase
    {
        #region Events

        /// <summary>
        /// Occurs when user has opted to attend online.
        /// </summary>
        public event AsyncEventHandler AttendOnline;

        /// <summary>
        /// Occurs when user has opted to not attend.
        /// </summary>
        public event AsyncEventHandler DoNotAttend;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the onboarding screen.
        /// </summary>
        /// <value>
        /// The onboarding screen.
        /// </value>
        public override OnboardScreen Screen => OnboardScreen.Campus;

        /// <summary>
        /// Gets or sets the campus unique identifier.
        /// </summary>
        /// <value>
        /// The campus unique identifier.
        /// </value>
        public System.Guid CampusGuid
        {
            // Guid.Empty until set; it is not used to decide whether Next is enabled.
            get => GetValue<System.Guid>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the selected campus.
        /// </summary>
        /// <value>
        /// The selected campus.
        /// </value>
        public string SelectedCampus
        {
            // Next is enabled only when this text parses as a Guid, so the picker must supply a
            // Guid string rather than a display name.
            get => GetValue<string>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets or sets the campuses.
        /// </summary>
        /// <value>
        /// The campuses.
        /// </value>
        public List<PickerItem> Campuses
        {
            get => GetValue<List<PickerItem>>();
            set => SetValue( value );
        }

        /// <summary>
        /// Gets a value indicating whether [attend online button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [attend online button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool IsAttendOnlineButtonVisible { get; }

        /// <summary>
        /// Gets a value indicating whether [do not attend button visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [do not attend button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool IsDoNotAttendButtonVisible { get; }

        /// <summary>
        /// Gets a value indicating whether the back button is visible.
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
        /// Gets the attend online command.
        /// </summary>
        /// <value>
        /// The attend online command.
        /// </value>
        public ICommand AttendOnlineCommand { get; }

        /// <summary>
        /// Gets the do not attend command.
        /// </summary>
        /// <value>
        /// The do not attend command.
        /// </value>
        public ICommand DoNotAttendCommand { get; }

        # endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OnboardingCampusViewModel"/> class.
        /// </summary>
        /// <param name="isAttendOnlineVisible">if set to <c>true</c> [is attend online visible].</param>
        /// <param name="isDoNotAttendVisible">if set to <c>true</c> [is do not attend visible].</param>
        public OnboardingCampusViewModel( bool isAttendOnlineVisible, bool isDoNotAttendVisible )
        {
            Title = "Find Your Campus";
            Subtitle = "Select the campus you attend to get targets news and information about events.";

            // Both visibility flags are fixed at construction and have no setter to change them
            // later.
            IsAttendOnlineButtonVisible = isAttendOnlineVisible;
            IsDoNotAttendButtonVisible = isDoNotAttendVisible;

            // Both commands only raise their events; the owner of this view model decides what
            // attending online or not attending means.
            AttendOnlineCommand = new AsyncCommand( async () => await AttendOnline.Raise( this, System.EventArgs.Empty ) );
            DoNotAttendCommand = new AsyncCommand( async () => await DoNotAttend.Raise( this, System.EventArgs.Empty ) );

            // Runs once so Next starts disabled while no campus has been selected.
            UpdateEnabledStates();
        }

        #endregion

        #region Methods

        /// <inheritdoc/>
        protected override void OnPropertyChanged( string propertyName = null )
        {
            base.OnPropertyChanged( propertyName );

            if ( propertyName == nameof( SelectedCampus ) )
            {
                UpdateEnabledStates();
            }
        }

        private void UpdateEnabledStates()
        {
            // A null, empty or non-Guid selection leaves Next disabled, for example "Main" gives
            // false.
            IsNextButtonEnabled = SelectedCampus.AsGuidOrNull().HasValue;
        }

        #endregion
    }
}
