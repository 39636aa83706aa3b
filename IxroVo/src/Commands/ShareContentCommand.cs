/*
 * Opens the platform share sheet for the command parameter. A non-blank string is shared as plain
 * text. A ShareContentParameters with a Uri and ShareAsFile set is downloaded and shared as a file
 * through DownloadHelper; otherwise its title, text and uri go into a text share request.
 */
using System.Threading.Tasks;

using Microsoft.Maui.ApplicationModel.DataTransfer;

using IxroVo.Cms;
using IxroVo.Utilities;

namespace IxroVo.Commands
{
    /// <summary>
    /// Shares content. This can either be plain text, a link or a downloaded file.
    /// </summary>
    public class ShareContentCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object? parameter )
        {
            /* A plain string is shared as text. */
            if ( parameter is string url && url.IsNotNullOrWhiteSpace() )
            {
                await Share.RequestAsync( url );
            }
            else if ( parameter is ShareContentParameters shareParameters )
            {
                // ShareAsFile without a Uri falls through to the text share below.
                if ( shareParameters.Uri.IsNotNullOrWhiteSpace() && shareParameters.ShareAsFile )
                {
                    await DownloadHelper.DownloadAndShareAsync( shareParameters.Title!, shareParameters.Uri! );
                }
                else
                {
                    ShareTextRequest shareText = new ShareTextRequest
                    {
                        Title = shareParameters.Title,
                        Text = shareParameters.Text,
                        Uri = shareParameters.Uri
                    };

                    // The request is built even when empty, but the sheet opens only if a Uri or
                    // Text is present; a Title alone shares nothing.
                    if ( shareParameters.Uri.IsNotNullOrWhiteSpace()
                         || shareParameters.Text.IsNotNullOrWhiteSpace() )
                    {
                        await Share.RequestAsync( shareText );
                    }
                }
            }
        }
    }
}
