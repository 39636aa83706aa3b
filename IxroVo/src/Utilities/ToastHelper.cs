using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using Mopups.Services;

using IxroVo.UI;
using IxroVo.UI.Views;

using System.Threading.Tasks;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Helper class for manipulating toast messages.
    /// </summary>
    public static class ToastHelper
    {
        /// <summary>
        /// Shows a toast message.
        /// </summary>
        /// <param name="message">The message to display to the user.</param>
        /// <param name="duration">How long to show this message.</param>
        /// <param name="fontSize">The font size of the message.</param>
        public static async Task ShowToastAsync( string message, ToastDuration duration = ToastDuration.Short, double fontSize = 0 )
        {
            var toastPage = new ToastPopup( message, fontSize );

            // Long shows for 3.5 seconds and Short for 2 seconds. The enum values -1 and -2 are
            // only tags, not durations.
            var delayInMilliseconds = ( duration == ToastDuration.Long ) ? 3500 : 2000;

            // See why we use MopupService here instead of PopupNavigation
            // https://github.com/LuckyDucko/Mopups/issues/14
            await MopupService.Instance.PushAsync( toastPage );

            // Removal is scheduled but not awaited, so this method returns as soon as the popup is
            // shown. A removal failure is never observed by the caller.
            _ = Task.Delay( delayInMilliseconds ).ContinueWith( async _ =>
            {
                await MopupService.Instance.RemovePageAsync( toastPage );
            } );
        }

        /// <summary>
        /// Specifies the duration of a toast message which can be either long or short.
        /// </summary>
        public enum ToastDuration
        {
            /// <summary>
            /// Specifies a short duration for the toast message.
            /// </summary>
            Short = -1,

            /// <summary>
            /// Specifies a long duration for the toast message.
            /// </summary>
            Long = -2
        }
    }
}
