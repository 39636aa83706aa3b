/*
 * Lists the session's available locations as one button each. Tapping one selects that location on
 * the session, moves to the next screen and passes on the resulting session. No Next button is
 * shown, so Previous is the only other way off the screen.
 */
using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;

using IxroVo.Commands;
using IxroVo.Utilities.CheckIn;
using Rock.ViewModels.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class LocationSelectScreen : CheckInScreen<LocationSelectViewModel>
    {
        public LocationSelectScreen( LocationSelectViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            // Content for the screen.
            var buttonsStack = new StackLayout()
                .AddCssClass( "spacing-4" );

            // The loop variable is named group but holds each available location; its Id becomes
            // the button's command parameter.
            foreach ( var group in Session.GetAvailableLocations() )
            {
                var groupButton = new Button
                {
                    Text = group.Name,
                    CommandParameter = group.Id
                }
                    .AddCssClass( "btn btn-primary" );

                // The location is selected first, and the next-screen step runs on the session
                // that selection returns, so the choice is applied before advancing.
                groupButton.Command = new AsyncCommand<string>( async ( id ) =>
                {
                    var session = await Session.WithSelectedLocationAsync( id );
                    session = await session.WithNextScreenAsync();

                    ProcessNextScreen( session, true );
                } );

                buttonsStack.Add( groupButton );
            }

            // Assemble checkin screen layout with background and header.
            var layout = new CheckInScreenLayout(
                Session.AppendScheduleName( Session.SelectedGroup?.Name ?? "Location" ) ?? "",
                $"Select the location you would like to check {Session.GetCurrentAttendee()?.Person?.NickName} into",
                buttonsStack,
                Session.CurrentAttendee,
                ViewModel.PreviousCommand,
                null );

            return layout;
        }
    }
}
