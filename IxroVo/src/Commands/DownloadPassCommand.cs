using System.Threading.Tasks;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command that downloads a mobile check-in pass.
    /// </summary>
    /// <seealso cref="AsyncCommand" />
    public class DownloadPassCommand : AsyncCommand
    {
        /// <summary>
        /// Executes the command, from an asynchronous context.
        /// </summary>
        /// <param name="parameter">Command parameter</param>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Only a string parameter is used, and it is passed on as the pass key. Any other
            // parameter type does nothing.
            if ( parameter is string preferenceKey )
            {
                var platformUtils = PlatformUtils.Current;
                if ( platformUtils == null )
                {
                    return;
                }

                var passResponse = await platformUtils.DownloadPass( preferenceKey );
                // Any non-blank text returned by the platform is shown as a toast; a null or blank
                // result shows nothing.
                if ( passResponse.IsNotNullOrWhiteSpace() )
                {
                    await Utilities.ToastHelper.ShowToastAsync( passResponse );
                }
            }
        }
    }
}
