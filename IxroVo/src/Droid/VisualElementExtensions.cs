using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;

using AView = Android.Views.View;

namespace IxroVo.Droid;

/// <summary>
/// Extension methods for VisualElement to access Xamarin.Forms renderers.
/// </summary>
public static class VisualElementExtensions
{
    /// <summary>
    /// Gets the renderer for the VisualElement, or if no renderer exists it creates one that wraps the Maui handler.
    /// </summary>
    /// <param name="view">The VisualElement being rendered.</param>
    /// <param name="context">The Android context.</param>
    /// <returns>The renderer to use for this element.</returns>
    public static IVisualElementRenderer GetOrCreateRenderer( this VisualElement view, Android.Content.Context context )
    {
        // Check for existing Xamarin.Forms renderer first
        var renderer = view.GetRenderer();

        // If no renderer exists, create one (WrapperRenderer for MAUI handlers)
        if ( renderer == null )
        {
            // Only runs when no renderer is attached. Storing the new renderer on the element
            // makes later calls return the same instance instead of creating another.
            renderer = Platform.CreateRendererWithContext( view, context );
            Platform.SetRenderer( view, renderer );
        }

        return renderer;
    }
}
