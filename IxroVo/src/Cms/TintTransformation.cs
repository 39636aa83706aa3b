/*
 * Tints the image by setting a colour-table filter on the shared paint. Per-channel lookup tables
 * shift mid-tones toward Color, while the alpha table leaves transparency unchanged.
 */
using System;
using Microsoft.Maui.Graphics;

using SkiaSharp;

namespace IxroVo.Cms
{
    public class TintTransformation : IImageTransformation
    {
        public Color Color { get; set; }
        public Rect GetAdditionalSpaceRequired(double density)
        {
            return Rect.Zero;
        }

        public void PostPaint(ImageTransformationArgs args)
        {
        }

        public void PrePaint(ImageTransformationArgs args)
        {
        }

        public void Transform(ImageTransformationArgs args)
        {
	        byte fx( int x, double v )
	        {
		        double normalized = x / 255.0;
		        double d = normalized - 0.5;
		        // The shift is weighted by 1 - 4d², which is 1 at mid-gray and 0 at inputs 0 and
		        // 255. Black and white therefore stay put, and mid-tones move the most.
		        double f = normalized + v * ( 1 - ( 4 * ( d * d ) ) );

		        // clamp value 0..1
		        f = Math.Min( 1, Math.Max( 0, f ) );
		        return ( byte ) ( f * 255f );
	        };

	        byte[] alphaTable = new byte[256];
	        byte[] redTable = new byte[ 256 ];
	        byte[] greenTable = new byte[ 256 ];
	        byte[] blueTable = new byte[ 256 ];

	        var limit = 100.0;
	        var luminance = 0.299 * Color.Red + 0.587 * Color.Green + 0.114 * Color.Blue;

	        // Each shift is the channel minus the colour's weighted luminance. For pure red (1, 0,
	        // 0), luminance is 0.299 and redShift is 0.701, so input 128 becomes about 0.502 +
	        // 0.701, clamped to 255.
	        double redShift = limit * Color.Red / 100.0 - luminance;
	        double greenShift = limit * Color.Green / 100.0 - luminance;
	        double blueShift = limit * Color.Blue / 100.0 - luminance;

	        for ( var i = 0; i < 256; ++i )
	        {
		        alphaTable[i] = (byte) i;

		        redTable[ i ] = fx( i, redShift );
		        greenTable[ i ] = fx( i, greenShift );
		        blueTable[ i ] = fx( i, blueShift );
	        }

	        args.Paint.ColorFilter = SKColorFilter.CreateTable( alphaTable, redTable, greenTable, blueTable );
        }
    }
}
