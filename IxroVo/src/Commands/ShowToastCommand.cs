/*
 * Shows a toast through ToastHelper. A ShowToastParameters supplies text, duration and font size,
 * while any other parameter is converted to a string and shown with the helper's defaults.
 */
using System;
using System.Threading.Tasks;

using IxroVo.Cms;
using IxroVo.Utilities;


namespace IxroVo.Commands
{
    /// <summary>
    /// Shows a toast on the screen.
    /// </summary>
    public class ShowToastCommand : AsyncCommand
    {
        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object? parameter )
        {
            if ( !( parameter is ShowToastParameters toastParameters ) )
            {
                var text = parameter?.ToStringSafe();

                // A null parameter or whitespace-only text shows no toast.
                if ( text.IsNotNullOrWhiteSpace() )
                {
                    await ToastHelper.ShowToastAsync( text );
                }

                return;
            }

            await ToastHelper.ShowToastAsync( toastParameters.Text, toastParameters.Duration, toastParameters.FontSize );
        }
    }
}
