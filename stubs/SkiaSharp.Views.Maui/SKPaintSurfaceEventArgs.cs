// Stands in for SkiaSharp.Views.Maui's SKPaintSurfaceEventArgs (the SkiaSharp.Views.Maui.Controls
// package is not served here): the surface and its size handed to a canvas view's paint handler.

namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// The arguments of a canvas view's paint: the surface to draw on and its size in pixels.
    /// </summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one paint of <paramref name="surface"/>.
        /// </summary>
        /// <param name="surface">The surface to draw on.</param>
        /// <param name="info">The size and pixel format of the surface.</param>
        public SKPaintSurfaceEventArgs( SKSurface surface, SKImageInfo info )
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>
        /// The surface to draw on.
        /// </summary>
        public SKSurface Surface { get; }

        /// <summary>
        /// The size and pixel format of the surface.
        /// </summary>
        public SKImageInfo Info { get; }
    }
}
