/*
 * Draws a small V-shaped picker arrow as a bitmap sized in density-independent units, and caches
 * one bitmap per color so later calls with that color return the same instance.
 */
using Android.App;
using Android.Graphics;
using System.Collections.Generic;

namespace IxroVo.Droid
{
    /// <summary>
    /// Class PickerArrow.
    /// </summary>
    public static class PickerArrow
    {
        /// <summary>
        /// Entries are never removed, so one bitmap stays alive for each distinct color requested.
        /// </summary>
        static readonly Dictionary<Color, Bitmap> _arrowCache = new Dictionary<Color, Bitmap>( );

        /// <summary>
        /// Gets the arrow bitmap.
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns>Bitmap.</returns>
        public static Bitmap GetArrowBitmap( Color color )
        {
            if ( !_arrowCache.ContainsKey( color ) )
            {
                float density = Application.Context.Resources.DisplayMetrics.Density;

                // The bitmap is 16 by 8 dp; at density 2.5 that is 40 by 20 pixels, and Floor
                // drops any fractional pixel.
                var w = (int)System.Math.Floor( 16 * density );
                var h = (int)System.Math.Floor( 8 * density );
                var bitmap = Bitmap.CreateBitmap( w, h, Bitmap.Config.Argb8888 ); // 32-bit
                var canvas = new Canvas( bitmap );

                var paint = new Paint
                {
                    StrokeWidth = 2 * density,
                    Color = color
                };
                paint.SetStyle( Paint.Style.Stroke );

                var path = new Path( );
                // The stroke runs from the top-left corner, inset 1 dp, down to the bottom center
                // and back up to the top-right, inset 2 dp, forming the V.
                path.MoveTo( 1 * density, 1 * density );
                path.LineTo( w / 2f, h - ( 1 * density ) );
                path.LineTo( w - ( 2 * density ), 1 * density );

                canvas.DrawPath( path, paint );

                _arrowCache[ color ] = bitmap;
            }

            return _arrowCache[ color ];
        }
    }
}
