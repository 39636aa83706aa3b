/*
 * Lists the session's ability levels for the current attendee as buttons, showing disabled levels
 * but not letting them be pressed. Pressing one records that level in the session, asks the
 * resulting session for its next screen and hands it to ProcessNextScreen, which raises NextScreen
 * for the hosting view.
 */
using CommunityToolkit.Maui;
using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens;

internal class AbilityLevelSelectScreen : CheckInScreen<AbilityLevelSelectViewModel>
{
    public AbilityLevelSelectScreen(AbilityLevelSelectViewModel viewModel, CheckInSession session) : base(viewModel, session)
    { }

    public override IView GetScreenView()
    {
        var stackLayout = new StackLayout()
            .AddCssClass("spacing-4");

        foreach (var ability in Session.AttendeeOpportunties.AbilityLevels)
        {
            var button = new Button
            {
                Text = ability.Name,
                CommandParameter = ability.Id,
                IsEnabled = !ability.IsDisabled
            }
            .AddCssClass("btn btn-primary");

            button.Command = new AsyncCommand<string>(async (s) =>
            {
                var newSession = await Session.WithSelectedAbilityLevelAsync(s);
                // The next screen is computed from the session returned by the selection, not from
                // Session.
                newSession = await newSession.WithNextScreenAsync();

                // Uses the default animated transition.
                ProcessNextScreen(newSession);
            });

            stackLayout.Add(button);
        }

        var screenHeader = new ScreenHeaderView(Session.CurrentAttendee, "Ability Level", $"Select the ability level for {Session.GetCurrentAttendee()?.Person?.NickName} from the list below");

        var checkInScreen = new CheckInScreenLayout("Ability Level", $"Select the ability level for {Session.GetCurrentAttendee()?.Person?.NickName} from the list below", stackLayout, Session.CurrentAttendee, ViewModel.PreviousCommand);

        return checkInScreen;
    }
}
