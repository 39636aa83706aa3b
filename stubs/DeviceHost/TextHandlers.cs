// Stands in for MAUI's platform handlers (the renderer on the phone): handlers without a platform
// view, so the app's elements get a Handler and a MauiContext, and navigation completes, as on the phone.

using Microsoft.Maui.Handlers;

namespace IxroVo.DeviceHost
{
    /// <summary>
    /// The handler of a page or a view.
    /// </summary>
    public sealed class TextViewHandler : ViewHandler<IView, object>
    {
        private static readonly CommandMapper<IView, TextViewHandler> Commands = new CommandMapper<IView, TextViewHandler>
        {
            // A navigation page's stack change is shown on the UI thread's next turn, as the phone's
            // fragment transaction finishes after the request (so a page may navigate while it appears).
            [nameof( IStackNavigation.RequestNavigation )] = ( handler, view, request ) =>
                IxroVo.Stubs.Device.DeviceDispatcher.Current.Dispatch( () => ( ( IStackNavigation ) view ).NavigationFinished( ( ( NavigationRequest ) request ).NavigationStack ) )
        };

        /// <summary>
        /// Creates the handler.
        /// </summary>
        public TextViewHandler()
            : base( new PropertyMapper<IView, TextViewHandler>(), Commands )
        {
        }

        /// <inheritdoc/>
        protected override object CreatePlatformView() => new object();
    }

    /// <summary>
    /// The handler of the application and of its window.
    /// </summary>
    public sealed class TextElementHandler : ElementHandler<IElement, object>
    {
        /// <summary>
        /// Creates the handler.
        /// </summary>
        public TextElementHandler()
            : base( new PropertyMapper<IElement, TextElementHandler>() )
        {
        }

        /// <inheritdoc/>
        protected override object CreatePlatformElement() => new object();
    }
}
