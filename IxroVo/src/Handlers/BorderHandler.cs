using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

namespace IxroVo.Handlers
{
    public class BorderHandler : Microsoft.Maui.Handlers.BorderHandler
    {
        public override void SetVirtualView(IView view)
        {
            // Only borders whose StrokeShape is itself a VisualElement are touched; other borders
            // pass straight to the base handler.
            if (view is Border border && border.StrokeShape is VisualElement ve)
            {
                // Remove the stroke shape from the logical tree and add it back
                // on the next dispatcher cycle.
                border.RemoveLogicalChild(ve);
                // Re-adding is deferred to the dispatcher so it happens after the base handler has
                // attached the view.
                border.Dispatcher.Dispatch(() =>
                {
                    border.AddLogicalChild(ve);
                });
            }

            base.SetVirtualView(view);
        }
    }
}
