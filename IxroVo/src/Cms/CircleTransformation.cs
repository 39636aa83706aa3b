using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace IxroVo.Cms
{
    /// <summary>
    /// A circle transformation for an image.
    /// </summary>
    public class CircleTransformation : IImageTransformation
    {
        /// <summary>
        /// Gets or sets the size of the border.
        /// </summary>
        public float BorderSize { get; set; }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        public Color BorderColor { get; set; }

        /// <inheritdoc/>
        public void Transform( ImageTransformationArgs args )
        {
            // Clipping without antialiasing gives a hard circle edge.
            args.Canvas.ClipPath( GetClipPath( args ), antialias: false );
        }

        /// <inheritdoc/>
        public Rect GetAdditionalSpaceRequired( double density )
        {
            // The circle fits inside the existing rectangle, so no padding is needed.
            return Rect.Zero;
        }

        /// <inheritdoc/>
        public void PrePaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc/>
        public void PostPaint( ImageTransformationArgs args )
        {
            // A border is drawn only when BorderSize is positive and a colour is set.
            if ( BorderSize > 0 && BorderColor != null )
            {
                var clipPath = GetClipPath( args );

                using ( var paint = new SKPaint() )
                {
                    paint.Color = BorderColor.ToSKColor();
                    // A stroke is centred on the path, so only half its width lies inside the
                    // circle. Doubling makes BorderSize the inner width. For example, BorderSize 2
                    // at density 3 gives a 12 px stroke, of which 6 px lies inside.
                    paint.StrokeWidth = ( BorderSize * 2 ) * args.Density;
                    paint.Style = SKPaintStyle.Stroke;
                    args.Canvas.DrawPath( clipPath, paint );
                }
            }

        }

        /// <summary>
        /// Gets the clip path for painting the image.
        /// </summary>
        /// <param name="args">The <see cref="ImageTransformationArgs"/> instance containing the event data.</param>
        /// <returns>An <see cref="SKPath"/> that represents the path used to clip the image when painting.</returns>
        private SKPath GetClipPath( ImageTransformationArgs args )
        {
            var clipPath = new SKPath();
            // The circle is centred in the rectangle with a radius of half the shorter side. For
            // example, a 200×100 rectangle at the origin gives centre (100, 50) and radius 50.
            clipPath.AddCircle(
                args.CanvasRectangle.Left + ( args.CanvasRectangle.Width / 2 ),
                args.CanvasRectangle.Top + ( args.CanvasRectangle.Height / 2 ),
                Math.Min( args.CanvasRectangle.Width, args.CanvasRectangle.Height ) / 2 );

            return clipPath;
        }
    }
}
