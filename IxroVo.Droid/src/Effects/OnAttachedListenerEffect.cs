using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using IxroVo.UI.Effects;

[assembly: ExportEffect(typeof( IxroVo.Droid.Effects.OnAttachedListenerEffect ), "OnAttachedListenerEffect")]
namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// On attached listener effect.
    /// </summary>
    public class OnAttachedListenerEffect : PlatformEffect
    {
        /// <summary>
        /// Gets the listener element.
        /// </summary>
        /// <value>
        /// The listener element.
        /// </value>
        protected IAttachedListener ListenerElement => ( IAttachedListener ) Element;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            // Ensure the Element is an IAttachedListener.
            if ( !( Element is IAttachedListener ) )
            {
                return;
            }

            // Not awaited, so OnAttached returns before the listener is notified.
            OnAttachedAsync();
        }

        private async Task OnAttachedAsync()
        {
            // Get the Android View that corresponds to the Element that the effect is attached to.
            var view = Control ?? Container;

            // Yielding first lets the attach finish before the window check.
            await Task.Yield();

            // Waiting for the WindowId to be set, this is a bit hacky, but seems to work.
            for ( int i = 0; i < 5 && view.WindowId == null; i++ )
            {
                await Task.Delay( 5 );
            }

            // Runs even if WindowId is still null after about 25 ms of polling (five 5 ms waits).
            ListenerElement.OnAttachedToWindow();
        }

        /// <inheritdoc />
        protected override void OnDetached()
        {
            // Ensure the Element is an IAttachedListener.
            if ( !( Element is IAttachedListener ) )
            {
                return;
            }

            // Called synchronously, so it can run before a pending attach notification.
            ListenerElement.OnDetachedFromWindow();
        }
    }
}
