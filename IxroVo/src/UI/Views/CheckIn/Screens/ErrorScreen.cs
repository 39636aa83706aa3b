/*
 * Shows a fixed apology header and, when the session holds an error message, a notification box
 * with that message beneath it; the screen offers no navigation buttons.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using IxroVo.Cms;
using IxroVo.Utilities.CheckIn;

namespace IxroVo.UI.Views.CheckIn.Screens
{
    internal class ErrorScreen : CheckInScreen<ErrorViewModel>
    {
        public ErrorScreen( ErrorViewModel viewModel, CheckInSession session ) : base( viewModel, session )
        {
        }

        /// <inheritdoc/>
        public override IView GetScreenView()
        {
            var screenLayout = new Grid()
            {
                RowDefinitions = {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                }
            }
                .AddCssClass( "gap-row-24" );

            // No attendee is passed to the header.
            var header = new ScreenHeaderView( null, "Uh oh!", "An error has occured during check-in. Please try again or contact an administrator." );
            screenLayout.Add( header );

            // A null, empty or whitespace-only message leaves the second row empty, so only the
            // header shows.
            if ( Session.ErrorMessage.IsNotNullOrWhiteSpace() )
            {
                var errorMessageBox = new NotificationBox
                {
                    NotificationType = NotificationType.Error,
                    Text = Session.ErrorMessage,
                    HeaderText = "Error Details"
                };

                // Column 0, row 1 places the box under the header.
                screenLayout.Add( errorMessageBox, 0, 1 );
            }

            return screenLayout;
        }
    }
}
