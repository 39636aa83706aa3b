/*
 * Blurs an image by chaining a Skia blur onto the paint's existing image filter and reports the
 * margin the blurred edges need. Both paths scale Radius by density and convert it to a Skia
 * sigma; the margin pads each side by 1.5 times that sigma.
 */
namespace IxroVo.Cms
{
    /// <summary>
    /// A blur transformation for an image.
    /// </summary>
    public class BlurTransformation : IImageTransformation
    {
        /// <summary>
        /// Gets/sets the radius for blurring.
        /// </summary>
        public float Radius { get; set; }

        /// <inheritdoc/>
        public Rect GetAdditionalSpaceRequired( double density )
        {
            var blurSigma = SkiaSharp.SKMaskFilter.ConvertRadiusToSigma( Radius * ( float ) density );
            blurSigma *= 1.5f;

            return new Rect( blurSigma, blurSigma, blurSigma, blurSigma );
        }

        /// <inheritdoc/>
        public void PostPaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc/>
        public void PrePaint( ImageTransformationArgs args )
        {
        }

        /// <inheritdoc/>
        public void Transform( ImageTransformationArgs args )
        {
            var blurSigma = SkiaSharp.SKMaskFilter.ConvertRadiusToSigma( Radius * args.Density );
            // The current filter is the blur's input, so earlier filters still apply.
            args.Paint.ImageFilter = SkiaSharp.SKImageFilter.CreateBlur( blurSigma, blurSigma, args.Paint.ImageFilter );
        }
    }
}
