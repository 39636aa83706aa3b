/*
 * Lists the session's available groups as one button each. Tapping a button selects that group on
 * the session, advances to the next screen and hands the resulting session on. Only a Previous
 * button is offered, since picking a group itself moves forward.
 */
using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class GroupSelectScreen : CheckInScreen<GroupSelectViewModel>
    {
        public GroupSelectScreen( GroupSelectViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            // Content for the screen.
            var buttonsStack = new StackLayout()
                .AddCssClass( "spacing-4" );

            // An empty group list leaves the content empty, with only the Previous button to leave
            // the screen.
            foreach ( var group in Session.GetAvailableGroups() )
            {
                var groupButton = new Button
                {
                    Text = group.Name,
                    CommandParameter = group.Id
                }
                    .AddCssClass( "btn btn-primary" );

                // The group id arrives as the command parameter. The next-screen step runs on the
                // session returned by the selection, so the selection is in place before
                // advancing.
                groupButton.Command = new AsyncCommand<string>( async ( id ) =>
                {
                    var session = await Session.WithSelectedGroupAsync( id );
                    session = await session.WithNextScreenAsync();

                    ProcessNextScreen( session, true );
                } );

                buttonsStack.Add( groupButton );
            }

            // Assemble checkin screen layout with background and header.
            var layout = new CheckInScreenLayout(
                Session.AppendScheduleName( Session.SelectedArea?.Name ?? "Group" ),
                $"Select the group you would like to check {Session.GetCurrentAttendee()?.Person?.NickName} into",
                buttonsStack,
                Session.CurrentAttendee,
                ViewModel.PreviousCommand,
                null );

            return layout;
        }
    }
}
