/*
 * Reports when the native view is attached to or detached from a window. It calls the element's
 * own IAttachedListener methods if the element implements them, and otherwise the callbacks on the
 * shared effect. Attach is reported asynchronously after a short wait for a window id.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Platform;
using IxroVo.UI.Effects;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVo.Droid.Effects
{
    public class OnAttachedListenerEffect : PlatformEffect
    {
        protected IAttachedListener ListenerElement => Element as IAttachedListener;

        protected override void OnAttached()
        {
            // The task is not awaited, so OnAttached returns at once and the notification comes
            // later.
            OnAttachedAsync();
        }

        async Task OnAttachedAsync()
        {
            var view = Control ?? Container;

            await Task.Yield();

            // Polls at most five times with 5 ms delays for a WindowId, then reports anyway even
            // if it is still null.
            for ( int i = 0; i < 5 && view.WindowId == null; i++ )
            {
                await Task.Delay( 5 );
            }

            // An element implementing the interface takes precedence, and the effect callbacks are
            // then not raised.
            if ( ListenerElement != null )
            {
                ListenerElement.OnAttachedToWindow();
                return;
            }

            var effect = Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.OnAttachedListenerEffect ) as IxroVo.UI.Effects.OnAttachedListenerEffect;
            effect?.OnAttachedToWindow?.Invoke();
        }

        protected override void OnDetached()
        {
            // Detach is reported synchronously, with the same precedence as attach.
            if ( ListenerElement != null )
            {
                ListenerElement.OnDetachedFromWindow();
                return;
            }

            var effect = Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.OnAttachedListenerEffect ) as IxroVo.UI.Effects.OnAttachedListenerEffect;
            effect?.OnDetachedFromWindow?.Invoke();
        }
    }
}
