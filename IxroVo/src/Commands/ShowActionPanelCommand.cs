using System.Linq;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.Cms;

namespace IxroVo.Commands
{
    /// <summary>
    /// Shows the action panel.
    /// </summary>
    /// <seealso cref="AsyncCommand" />
    public class ShowActionPanelCommand : AsyncCommand
    {
        /// <summary>
        /// Gets or sets the page to use when showing the action panel.
        /// </summary>
        public Page? Page { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowActionPanelCommand"/> class.
        /// </summary>
        /// <param name="page">The page.</param>
        public ShowActionPanelCommand( Page page )
        {
            Page = page;
        }

        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object? parameter )
        {
            // Without a page there is nowhere to show the sheet, so the command quietly does
            // nothing.
            if ( Page == null || !( parameter is ShowActionPanelParameters actionPanel ) )
            {
                return;
            }

            var results = await Page.DisplayActionSheet( actionPanel.Title, actionPanel.CancelTitle,
                actionPanel.DestructiveButton?.Title, actionPanel.Buttons.Select( a => a.Title ).ToArray() );

            var selectedTitle = results;

            // Blank covers dismissal without a choice.
            if ( selectedTitle.IsNullOrWhiteSpace() )
            {
                return;
            }

            // Buttons are matched by title, so duplicate titles always resolve to the first match
            // and the destructive button is checked first.
            if ( actionPanel.DestructiveButton != null && actionPanel.DestructiveButton.Title == selectedTitle )
            {
                ExecuteButtonCommand( actionPanel.DestructiveButton );
            }
            else
            {
                var button = actionPanel.Buttons.FirstOrDefault( a => a.Title == selectedTitle );

                if ( button != null )
                {
                    ExecuteButtonCommand( button );
                }
            }
        }

        /// <summary>
        /// Executes the specified action panel button's command.
        /// </summary>
        /// <param name="button">The button.</param>
        protected void ExecuteButtonCommand( ActionPanelButton button )
        {
            // The button's own CanExecute is respected, so a disabled command is not run even when
            // chosen.
            if ( button.Command != null && button.Command.CanExecute( button.CommandParameter ) )
            {
                button.Command.Execute( button.CommandParameter );
            }
        }
    }
}
