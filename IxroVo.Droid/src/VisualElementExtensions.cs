using Android.Content;
using IxroVo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid
{
    /// <summary>
    /// Creates renderers on-demand so the animation process can work with its own renderers.
    /// </summary>
    public static class VisualElementExtensions
    {
        public static IVisualElementRenderer GetOrCreateRenderer( this VisualElement view, Context context )
        {
            // An existing renderer is reused. A new one is attached with SetRenderer so later
            // GetRenderer calls, such as the one made when popping, find it.
            var renderer = Platform.GetRenderer( view );
            if ( renderer == null )
            {
                renderer = Platform.CreateRendererWithContext( view, context );
                Platform.SetRenderer( view, renderer );
            }
            return renderer;
        }
    }
}
