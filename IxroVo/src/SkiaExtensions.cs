/*
 * Produces an upright bitmap from a decoded one and its encoded origin. The three pure rotations
 * each allocate a new SKBitmap and draw the source onto it through a transformed canvas. Every
 * other origin, including TopLeft and the mirrored ones, returns the very same instance that was
 * passed in.
 */
using SkiaSharp;

namespace IxroVo
{
    /// <summary>
    /// Extension methods exposed by Skia
    /// </summary>
    public static class SkiaExtensions
    {
        /// <summary>
        /// Returns a new bitmap that is properly orientated based on the provided encoded orientation
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="orientation"></param>
        /// <returns></returns>
        public static SKBitmap BitmapWithEncodedOrientation( this SKBitmap bitmap, SKEncodedOrigin orientation )
        {
            switch ( orientation )
            {
                case SKEncodedOrigin.BottomRight:
                    {
                        // A half turn keeps the dimensions, so the target matches the source size.
                        var newBitmap = new SKBitmap( bitmap.Width, bitmap.Height );

                        using ( var canvas = new SKCanvas( newBitmap ) )
                        {
                            canvas.RotateDegrees( 180, bitmap.Width / 2, bitmap.Height / 2 );
                            canvas.DrawBitmap( bitmap, 0, 0 );
                        }

                        return newBitmap;
                    }
                case SKEncodedOrigin.RightTop:
                    {
                        // Quarter turns swap width and height, so a 400x300 source gets a 300x400
                        // target.
                        var newBitmap = new SKBitmap( bitmap.Height, bitmap.Width );

                        using ( var canvas = new SKCanvas( newBitmap ) )
                        {
                            // A 90 degree rotation maps (x, y) to (-y, x), which lands at negative
                            // x. Shifting by the new width first moves (0,0) to (300,0) and
                            // (400,300) to (0,400).
                            canvas.Translate( newBitmap.Width, 0 );
                            canvas.RotateDegrees( 90 );

                            canvas.DrawBitmap( bitmap, 0, 0 );
                        }

                        return newBitmap;
                    }
                case SKEncodedOrigin.LeftBottom:
                    {
                        var newBitmap = new SKBitmap( bitmap.Height, bitmap.Width );

                        using ( var canvas = new SKCanvas( newBitmap ) )
                        {
                            // A 270 degree rotation maps (x, y) to (y, -x), so the downward shift
                            // by the old width keeps every point in range. For a 400x300 source,
                            // (0,0) lands at (0,400).
                            canvas.Translate( 0, newBitmap.Height );
                            canvas.RotateDegrees( 270 );
                            canvas.DrawBitmap( bitmap, 0, 0 );
                        }

                        return newBitmap;
                    }
                default:
                    return bitmap;
            }
        }
    }
}
