using CommunityToolkit.Maui.Core.Platform;
using Microsoft.Maui.Controls;

namespace IxroVo.ExtensionMethods
{
    public static class InputViewExtensions
    {
        public static void FocusWhenReady( this InputView entry, int msDelay = 0 )
        {
            // The work is dispatched so it runs on the UI thread after the current layout pass.
            entry.Dispatcher.Dispatch( async () =>
            {
                if ( msDelay > 0 )
                {
                    await Task.Delay( msDelay );
                }

                // If showing the keyboard fails, a FocusBehavior is added once, even when this is
                // called repeatedly.
                if ( !await entry.ShowKeyboardAsync() )
                {
                    // If this failed, it probably still needs time. Attach a behavior
                    // so it gets another chance to show the keyboard.
                    if ( !entry.Behaviors.Any( b => b is IxroVo.UI.Behaviors.FocusBehavior ) )
                    {
                        entry.Behaviors.Add( new IxroVo.UI.Behaviors.FocusBehavior() );
                    }
                }
            } );
        }
    }
}
