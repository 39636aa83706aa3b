using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace IxroVo.Commands
{
    /// <summary>
    /// Command to copy text to the clipboard
    /// </summary>
    public class CopyToClipboardCommand : AsyncCommand
    {
        /// <summary>
        /// Code that is executed by command
        /// </summary>
        /// <param name="parameter"></param>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            // Any parameter that is not a string, including null, leaves the clipboard untouched.
            var text = parameter as string;

            if ( text != null )
            {
                // The clipboard call is awaited so the command does not finish before the text is
                // set.
                await Clipboard.Default.SetTextAsync( text );
            }
        }
    }
}
