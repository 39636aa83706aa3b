// Stands in for SkiaSharp.Views.Maui.Controls' SKCanvasView (the package is not served here, and
// MAUI has no renderer on this machine): a view that paints on a SkiaSharp raster surface of its
// own size in pixels whenever it is invalidated or resized.

using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace SkiaSharp.Views.Maui.Controls
{
    /// <summary>
    /// A view whose content is drawn with SkiaSharp by <see cref="OnPaintSurface"/> and the
    /// <see cref="PaintSurface"/> event.
    /// </summary>
    public class SKCanvasView : View
    {
        /// <summary>
        /// The surface kept between paints; replaced when the size changes.
        /// </summary>
        private SKSurface _surface;

        /// <summary>
        /// Creates the view; it paints again each time its size changes, after the layout code of
        /// any subclass has run.
        /// </summary>
        public SKCanvasView()
        {
            SizeChanged += ( s, e ) => InvalidateSurface();
        }

        /// <summary>
        /// Occurs when the view is painted; draw on the surface the arguments carry.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The size of the drawing surface in pixels: the view's size times the display density.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Paints the view now: raises <see cref="OnPaintSurface"/> with a surface of the view's
        /// size in pixels. Nothing is painted while the view has no size.
        /// </summary>
        public void InvalidateSurface()
        {
            var density = DeviceDisplay.Current.MainDisplayInfo.Density;
            if ( density <= 0 )
            {
                density = 1;
            }

            var info = new SKImageInfo( ( int ) Math.Round( Width * density ), ( int ) Math.Round( Height * density ) );
            if ( info.Width <= 0 || info.Height <= 0 )
            {
                return;
            }

            lock ( this )
            {
                if ( _surface == null || CanvasSize.Width != info.Width || CanvasSize.Height != info.Height )
                {
                    _surface?.Dispose();
                    _surface = SKSurface.Create( info );
                    CanvasSize = new SKSize( info.Width, info.Height );
                }

                OnPaintSurface( new SKPaintSurfaceEventArgs( _surface, info ) );
                _surface.Flush();
            }
        }

        /// <summary>
        /// An image of what the last paint drew, or null before the first paint.
        /// </summary>
        /// <returns>A snapshot of the surface.</returns>
        public SKImage Snapshot()
        {
            lock ( this )
            {
                return _surface?.Snapshot();
            }
        }

        /// <summary>
        /// Draws the view; the base raises <see cref="PaintSurface"/>.
        /// </summary>
        /// <param name="e">The surface to draw on and its size.</param>
        protected virtual void OnPaintSurface( SKPaintSurfaceEventArgs e )
        {
            PaintSurface?.Invoke( this, e );
        }
    }
}
