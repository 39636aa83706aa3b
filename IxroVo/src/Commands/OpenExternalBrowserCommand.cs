using IxroVo.Cms;

namespace IxroVo.Commands
{
    /// <summary>
    /// Reuses all URL and token building from OpenBrowserCommand and only changes where the final
    /// URL is opened.
    /// </summary>
    public class OpenExternalBrowserCommand : OpenBrowserCommand
    {
        /// <summary>
        /// Opens the specified URL in an external browser.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        protected override async Task OpenUrlAsync( string url )
        {
            await AppState.Current.NavigateToExternalBrowserAsync( url );
        }
    }
}
