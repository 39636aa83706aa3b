using System.Collections.Generic;
using System.Linq;

using IxroVo.Cms;
using IxroVo.Commands;
using IxroVo.ExtensionMethods;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    /// <summary>
    /// This screen is used to record which schedules a family wants to check into.
    /// </summary>
    internal class ScheduleSelectScreen : CheckInScreen<ScheduleSelectViewModel>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleSelectScreen"/> class.
        /// </summary>
        /// <param name="viewModel">The view model that holds the page state.</param>
        /// <param name="session">The current check-in session state.</param>
        public ScheduleSelectScreen( ScheduleSelectViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        #endregion

        #region CheckInScreen Implementation

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            // Rebuilt from the session's stored schedules every time the view is built, so
            // returning to this screen shows the earlier choices. It must run before the buttons
            // are created, because IsSelected reads it.
            ViewModel.Selections = GetDefaultSelections( Session.SelectedSchedules );

            var scheduleSelections = new StackLayout()
                .AddCssClass( "spacing-4" );

            foreach ( var schedule in Session.GetAvailableSchedules() )
            {
                var toggleButton = new ToggleButton
                {
                    Text = schedule.Name,
                    CommandParameter = schedule.Id,
                    IsChecked = IsSelected( schedule )
                };

                // Each toggle assigns a new list instead of changing the existing one. This makes
                // the Selections setter run, which also raises the change for IsNextButtonEnabled.
                toggleButton.Command = new Command( p =>
                {
                    var selectedScheduleId = ( string ) p;

                    if ( toggleButton.IsChecked )
                    {
                        // Appends the id without checking whether it is already in the list.
                        ViewModel.Selections = [ .. ViewModel.Selections, selectedScheduleId ];
                    }
                    else
                    {
                        // Removes every copy of the id, so any duplicate left by an earlier append
                        // is cleared too.
                        ViewModel.Selections = ViewModel.Selections.Where( x => x != selectedScheduleId ).ToList();
                    }
                } );

                scheduleSelections.Add( toggleButton );
            }

            // Title is "Select Times" in family mode, otherwise the selected
            // location name or "Schedule".
            var titleText = Session.Configuration.KioskCheckInType == Rock.Enums.CheckIn.KioskCheckInMode.Family
                ? "Select Times"
                : Session.SelectedLocation?.Name ?? "Schedule";

            // The body is a general prompt in family mode, otherwise a prompt
            // naming the current attendee.
            var subtitleText = Session.Configuration.KioskCheckInType == Rock.Enums.CheckIn.KioskCheckInMode.Family
                ? "Select your preferred check-in times"
                : $"Select the times you would like to check {Session.GetCurrentAttendee()?.Person?.NickName} into";

            // The session methods return new session objects. The schedules are recorded first, so
            // the next-screen decision is based on the updated selection.
            var nextCommand = new AsyncCommand( async () =>
            {
                var nextSession = await Session.WithSelectedSchedulesAsync( ViewModel.Selections );
                nextSession = await nextSession.WithNextScreenAsync();

                ProcessNextScreen( nextSession, true );
            } );

            // Build the final layout.
            var layout = new CheckInScreenLayout(
                titleText,
                subtitleText,
                scheduleSelections,
                Session.CurrentAttendee,
                ViewModel.PreviousCommand,
                nextCommand );

            // Keeps Next disabled while Selections is empty.
            layout.SetBinding( CheckInScreenLayout.IsNextButtonEnabledProperty, new Binding( nameof( ViewModel.IsNextButtonEnabled ), source: ViewModel ) );

            return layout;
        }

        /// <summary>
        /// Gets the default selections based on the provided list of schedules.
        /// </summary>
        /// <param name="schedules">The list of schedules from which to extract default selections.</param>
        /// <returns>A list of strings containing the IDs of the default selected schedules.</returns>
        private List<string> GetDefaultSelections( List<CheckInItemBag> schedules )
        {
            // Null or empty input gives an empty list rather than null. IsNextButtonEnabled reads
            // Selections.Count, which needs a list.
            if ( schedules == null || schedules.Count == 0 )
            {
                return new List<string>();
            }

            return schedules.Select( x => x.Id ).ToList();
        }

        /// <summary>
        /// Determines whether a given schedule is selected.
        /// </summary>
        /// <param name="schedule">The schedule to check for selection.</param>
        /// <returns>True if the schedule is selected; otherwise, false.</returns>
        private bool IsSelected( CheckInItemBag schedule )
        {
            return ViewModel.Selections.Contains( schedule.Id );
        }

        #endregion
    }

    /// <summary>
    /// This is the view model for the ScheduleSelectScreen.
    /// </summary>
    internal partial class ScheduleSelectViewModel : CheckInScreenViewModel
    {
        #region Properties

        /// <summary>
        /// Gets any schedules that are selected.
        /// </summary>
        public List<string> Selections
        {
            get => GetValue<List<string>>();

            set
            {
                SetValue( value );

                // The enabled state comes from Selections, so its change is raised here on every
                // assignment.
                OnPropertyChanged( nameof( IsNextButtonEnabled ) );
            }
        }

        /// <summary>
        /// Gets a value indicating whether the next button is enabled.
        /// </summary>
        public bool IsNextButtonEnabled => Selections.Count > 0;

        #endregion
    }
}
