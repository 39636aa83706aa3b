using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Logs the current person out of the application.
    /// The current page is defined or replaced dependent on the command parameters.
    /// Note that this implementation ignores any error information or invalid parameters.
    /// </summary>
    public class LogoutCommand : AsyncCommand
    {
        public Page OriginatingPage { get; private set; }

        /// <param name="currentPage"></param>
        public LogoutCommand( Page currentPage = null )
        {
            OriginatingPage = currentPage;
        }

        /// <summary>
        /// Only null, string, bool or LogoutParameters are accepted, and never when there is no
        /// originating page.
        /// </summary>
        public override bool CanExecute( object parameter )
        {
            if ( !base.CanExecute( parameter ) )
            {
                return false;
            }

            if ( OriginatingPage == null )
            {
                return false;
            }

            // Command Parameter can be a value that is convertable to a Boolean value,
            // or a Page Identifier,
            // or page parameter information.
            return parameter is null
                   || parameter is string
                   || parameter is bool
                   || parameter is LogoutParameters;
        }

        protected override async Task ExecuteCommandAsync( object parameter )
        {

            var rockPage = OriginatingPage as RockPage;
            var reloadPage = false;
            Guid? pageGuid = null;

            LogoutParameters logoutParameters = null;

            // Logout from the current application profile.
            AppState.Current.UpdateCurrentPerson( null );

            // The person is cleared before any parameter is examined, so every path below,
            // including an unrecognised parameter, runs signed out.
            if ( parameter is bool && ( bool ) parameter )
            {
                logoutParameters = new LogoutParameters
                {
                    ReloadPage = true
                };
            }
            else if ( parameter is string stringValue )
            {
                // A string that reads as true reloads the page; only a string that is not a true
                // value is tried as a page guid, and anything else falls through to the homepage.
                if ( stringValue.AsBoolean() )
                {
                    logoutParameters = new LogoutParameters
                    {
                        ReloadPage = true
                    };
                }
                else if ( Guid.TryParse( stringValue, out var pageIdentifierValue ) )
                {
                    logoutParameters = new LogoutParameters
                    {
                        PageGuid = pageIdentifierValue
                    };
                }
            }
            else if ( parameter is LogoutParameters logoutParametersValue )
            {
                logoutParameters = logoutParametersValue;
            }

            // Convert shell parameters to a dictionary.
            Dictionary<string, string> parameters = null;

            if ( logoutParameters?.Parameters != null )
            {
                // Duplicate parameter names, including ones differing only by case, make
                // ToDictionary throw, and a null Value throws on ToString.
                parameters = logoutParameters.Parameters.ToDictionary( p => p.Name, p => p.Value.ToString(), StringComparer.OrdinalIgnoreCase );
            }

            // ReloadPage wins over PageGuid when both are set and the originating page is a
            // RockPage; rockPage is null when the originating page is not a RockPage.
            if ( logoutParameters?.ReloadPage == true && rockPage != null )
            {
                // Reloaded current page.
                await rockPage.PageContent.ReloadPage();
                return;
            }
            else if ( logoutParameters?.PageGuid != null )
            {
                // Navigate to a specific page.
                if ( await AppState.Current.NavigateToPage( OriginatingPage, logoutParameters.PageGuid.Value, Enums.NavigateMode.Show, parameters ) )
                {
                    return;
                }
            }

            // Navigate to the site Homepage unless one of the valid options was specified above.
            await AppState.Current.NavigateToHomepageAsync( OriginatingPage );
        }
    }
}
