/*
 * Draws a QR code's module matrix onto a SkiaSharp canvas, filling one rectangle with the shared
 * Paint for each set module, scaled to fill the given area. The renderer owns the paint and
 * releases it in Dispose.
 */
using System;
using System.Linq;
using Microsoft.Maui.Graphics;
using SkiaSharp;

namespace IxroVo.Utilities.QR
{
    public class QRCodeRenderer : IDisposable
    {

        public SKPaint Paint { get; } = new SKPaint();

        public void Render( SKCanvas canvas, SKRect area, QRCodeData data )
        {
            // Null data draws nothing.
            if ( data != null )
            {
                var moduleCount = data.ModuleMatrix.Count;
                // Module width comes from the longest row, so shorter rows leave their right side
                // empty.
                var matrixModuleWidth = data.ModuleMatrix.Max( x => x.Count );

                var areaHeight = area.Height;
                // For example, a 210-pixel-high area with 21 rows gives 10-pixel modules; width is
                // divided separately, so non-square areas stretch modules.
                var modulePixelHeight = areaHeight / (float)moduleCount;

                var areaWidth = area.Width;
                var modulePixelWidth = areaWidth / matrixModuleWidth;

                for ( var i = 0; i < moduleCount; i++ )
                {
                    var row = data.ModuleMatrix.ElementAt( i );

                    for ( var j = 0; j < row.Count; j++ )
                    {
                        if ( row[j] )
                        {
                            var rect = SKRect.Create( area.Left + ( j * modulePixelWidth ),
                                                     area.Top + ( i * modulePixelHeight ),
                                                     modulePixelWidth,
                                                     modulePixelHeight );
                            canvas.DrawRect( rect, Paint );
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Paint.Dispose();
        }
    }
}
