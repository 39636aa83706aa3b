using IxroVo.Cms;

namespace IxroVo.Commands
{
    public class ReloadPageCommand : AsyncCommand
    {
        /// <summary>
        /// The Rock page to reload.
        /// </summary>
        private readonly RockPage _pageToReload;

        /// <summary>
        /// Instantiates a new instance of the <see cref="ReloadPageCommand"/> class. 
        /// </summary>
        /// <param name="page"></param>
        public ReloadPageCommand( Page page = null )
        {
            _pageToReload = page as RockPage;
        }

        ///<inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Waits a quarter second before reloading; _pageToReload is null if the page given was
            // not a RockPage.
            await Task.Delay( 250 );
            await _pageToReload.PageContent.ReloadPage();
        }
    }
}
