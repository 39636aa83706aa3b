/*
 * Draws a downward chevron bitmap for a given color, sized in density-independent units. Each
 * color is drawn once, and later calls return the same cached bitmap instance.
 */
using Android.Graphics;

using AndroidApplication = Android.App.Application;
using Color = Android.Graphics.Color;
using Path = Android.Graphics.Path;

namespace IxroVo.Droid
{
    public static class PickerArrow
    {
        static readonly Dictionary<Color, Bitmap> _arrowCache = new Dictionary<Color, Bitmap>();

        public static Bitmap GetArrowBitmap( Android.Graphics.Color color )
        {
            if ( !_arrowCache.ContainsKey( color ) )
            {
                var density = AndroidApplication.Context.Resources.DisplayMetrics.Density;

                var width = ( int ) Math.Floor( 16f * density );
                // Example: a density of 2.75 gives a bitmap of 44 by 22 pixels. Flooring drops any
                // fractional pixel.
                var height = ( int ) Math.Floor( 8f * density );

                var bitmap = Bitmap.CreateBitmap( width, height, Bitmap.Config.Argb8888 );
                var canvas = new Canvas( bitmap );

                var paint = new Paint()
                {
                    StrokeWidth = 2f * density,
                    Color = color
                };
                paint.SetStyle( Paint.Style.Stroke );

                var path = new Path();
                // The V starts 1dp in from the top left, runs down to the centre 1dp above the
                // bottom, and rises to 2dp in from the top right. These insets keep the 2dp stroke
                // inside the bitmap.
                path.MoveTo( 1f * density, 1f * density );
                path.LineTo( width / 2f, height - 1f * density );
                path.LineTo( width - 2f * density, 1f * density );
                canvas.DrawPath( path, paint );

                _arrowCache[color] = bitmap;
            }

            return _arrowCache[color];
        }
    }
}
