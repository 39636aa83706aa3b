/*
 * Offers one button per area the session reports as available for the current attendee. Pressing a
 * button selects that area, moves the resulting session to its next screen and passes it to
 * ProcessNextScreen so the host can show it.
 */
using CommunityToolkit.Maui;
using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens;

internal class AreaSelectScreen : CheckInScreen<AreaSelectViewModel>
{
    public AreaSelectScreen(AreaSelectViewModel viewModel, CheckInSession session) : base(viewModel, session)
    { }

    public override IView GetScreenView()
    {
        var stackLayout = new StackLayout()
            .AddCssClass("spacing-4");

        // If no areas are available, the layout is shown with no buttons.
        var availableAreas = Session.GetAvailableAreas();

        foreach (var area in availableAreas)
        {
            var button = new Button
            {
                Text = area.Name,
                CommandParameter = area.Id
            }
            .AddCssClass("btn btn-primary");

            button.Command = new AsyncCommand<string>(async (id) =>
            {
                var newSession = await Session.WithSelectedAreaAsync(id);
                // Chained on the session returned by the area selection, so the next screen
                // reflects the chosen area.
                newSession = await newSession.WithNextScreenAsync();

                ProcessNextScreen(newSession);
            });

            stackLayout.Add(button);
        }


        var checkInScreen = new CheckInScreenLayout("Area Select", $"Select the area you would like to check {Session.GetCurrentAttendee()?.Person?.NickName} into", stackLayout, Session.CurrentAttendee, ViewModel.PreviousCommand);

        return checkInScreen;
    }
}
