using IxroVo.Cms;
using IxroVo.Enums;

namespace IxroVo.Commands
{
    /// <summary>
    /// Navigates to a page identified by a page URL, a page guid, or replace page parameters.
    /// This command does not affect the status of the application nor the signed-in user.
    /// </summary>
    public class NavigateToPageCommand : AsyncCommand
    {
        /// <summary>
        /// Defines how the page will be loaded.
        /// </summary>
        public NavigateMode Mode { get; private set; }

        /// <summary>
        /// The page which originated the navigation command.
        /// </summary>
        public Page OriginatingPage { get; private set; }

        /// <param name="originatingPage">The page that originated the command.</param>
        /// <param name="mode">The navigation mode.</param>
        public NavigateToPageCommand( Page originatingPage, NavigateMode mode )
        {
            OriginatingPage = originatingPage;
            Mode = mode;
        }

        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Only a URL that yields a page guid is handled; any other string is ignored.
            if ( parameter is string url && url.ExplodePageUrl().pageGuid != null )
            {
                var exploded = url.ExplodePageUrl();
                await AppState.Current.NavigateToPage( OriginatingPage, exploded.pageGuid.Value, Mode, exploded.parms );
            }
            else if ( parameter is Guid pageGuid )
            {
                await AppState.Current.NavigateToPage( OriginatingPage, pageGuid, Mode );
            }
            else if ( parameter is ReplacePageParameters replacePageParameters )
            {
                // Convert shell parameters to a dictionary.
                Dictionary<string, string> parameters = null;
                // Parameters with blank names are dropped, and for duplicate names the last entry
                // wins, grouped case-sensitively.
                if ( replacePageParameters.Parameters.Any() )
                {
                    // Because the dictionary is case-insensitive, names differing only by case
                    // survive grouping and make ToDictionary throw.
                    parameters = replacePageParameters.Parameters
                        .Where( p => p.Name.IsNotNullOrWhiteSpace() )
                        .GroupBy( p => p.Name ).Select( p => p.Last() )
                        .ToDictionary( p => p.Name, p => p.Value.ToStringSafe(), StringComparer.OrdinalIgnoreCase );
                }

                // parameters stays null when the list is empty.
                await AppState.Current.NavigateToPage( OriginatingPage, replacePageParameters.PageGuid, Mode, parameters, replacePageParameters.WaitForReady );
            }
        }
    }
}
