/*
 * Two image transformations act on the paint that draws an image. DropShadowTransformation adds a
 * blurred, offset shadow and reports the margin it needs. FillColorTransformation recolors every
 * pixel with one color. Both PrePaint and PostPaint are empty, so all work happens in Transform.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace IxroVo.Cms
{
    /// <summary>
	/// Adds a drop shadow for the image.
	/// </summary>
	public class DropShadowTransformation : IImageTransformation
    {
        /// <inheritdoc />
        public double Distance { get; set; }

        /// <inheritdoc />
        public double? Radius { get; set; }

        /// <inheritdoc />
        public double Angle { get; set; } = 135;

        /// <inheritdoc />
        public Color Color { get; set; } = Colors.Black;

        /// <inheritdoc />
        public double Opacity { get; set; } = 0.5;

        /// <inheritdoc />
        public Rect GetAdditionalSpaceRequired( double density )
        {
            // Radius falls back to Distance when null, and is scaled by density before being
            // turned into a blur sigma.
            var shadowSize = SKMaskFilter.ConvertRadiusToSigma( (float)( ( Radius ?? Distance ) * density ) );

            // With no blur and no offset there is no shadow, so no margin is needed.
            if ( shadowSize <= 0 && Distance <= 0 )
            {
                return Rect.Zero;
            }

            // Angle is in degrees and uses sine for x and negated cosine for y, so the default 135
            // gives dx ≈ 0.707·d and dy ≈ 0.707·d.
            var dx = (float)( Distance * density * Math.Sin( Angle * Math.PI / 180 ) );
            var dy = (float)( -( Distance * density * Math.Cos( Angle * Math.PI / 180 ) ) );


            // The margin is 1.5 sigma beyond the offset so that the blurred edge is not clipped.
            shadowSize *= 1.5f;

            // Each value is one side's margin, and a positive offset only grows the far sides: dx
            // = dy = 10 with no blur gives 0, 0, 10, 10.
            return new Rect( Math.Max( -dx + shadowSize, 0 ), Math.Max( -dy + shadowSize, 0 ), Math.Max( dx + shadowSize, 0 ), Math.Max( dy + shadowSize, 0 ) );
        }

        /// <inheritdoc />
        public void PostPaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc />
        public void PrePaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc />
        public void Transform( ImageTransformationArgs args )
        {
            // This uses the same math as GetAdditionalSpaceRequired, so the drawn shadow fits the
            // space reserved for it.
            var shadowSize = SKMaskFilter.ConvertRadiusToSigma( (float)( ( Radius ?? Distance ) * args.Density ) );

            if ( shadowSize <= 0 && Distance <= 0 )
            {
                return;
            }

            var dx = (float)( Distance * args.Density * Math.Sin( Angle * Math.PI / 180 ) );
            var dy = (float)( -( Distance * args.Density * Math.Cos( Angle * Math.PI / 180 ) ) );
            // The Opacity is clamped to between 0 and 1, then scaled into alpha: 0.5 gives 127
            // and 1 gives 255.
            var color = Color.ToSKColor().WithAlpha( ( byte ) Math.Max( 0, (int ) Math.Min( 255, 255 * Opacity ) ) );
            // The existing ImageFilter is passed in as the input, so filters set earlier are
            // chained rather than replaced.
            var filter = SKImageFilter.CreateDropShadow( dx, dy, shadowSize, shadowSize, color, args.Paint.ImageFilter );

            args.Paint.ImageFilter = filter;
        }
    }

    /// <summary>
    /// Changes the color of the image pixels.
    /// </summary>
    public class FillColorTransformation : IImageTransformation
    {
        /// <inheritdoc />
        public Color Color { get; set; }

        /// <inheritdoc />
        public Rect GetAdditionalSpaceRequired( double density )
        {
            // Only colors change, so no extra space is needed.
            return Rect.Zero;
        }

        /// <inheritdoc />
        public void PostPaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc />
        public void PrePaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc />
        public void Transform( ImageTransformationArgs args )
        {
            // Each color row ignores the source channels and takes a constant from Color, while
            // the alpha row keeps the source alpha, so the image's shape is kept.
            var data = new float[]
            {
                    0, 0, 0, 0, Color.Red,
                    0, 0, 0, 0, Color.Green,
                    0, 0, 0, 0, Color.Blue,
                    0, 0, 0, 1, 0
            };

            args.Paint.ColorFilter = SKColorFilter.CreateColorMatrix( data );
        }
    }
}
