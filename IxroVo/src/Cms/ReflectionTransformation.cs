/*
 * Draws a fading mirror image below the picture after it is painted. GetAdditionalSpaceRequired
 * asks for Size times density of extra height to hold it, and the other hooks do nothing.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace IxroVo.Cms
{
    public class ReflectionTransformation : IImageTransformation
    {
        public double Size { get; set; }

        public Rect GetAdditionalSpaceRequired(double density)
        {
            return new Rect(0, 0, 0, Size * density);
        }

        public void PostPaint(ImageTransformationArgs args)
        {
            // With no image there is nothing to mirror, so the canvas is left untouched.
            if (args.Image == null)
            {
                return;
            }

            args.Canvas.Save();
            // Flipping vertically around the bottom edge maps the canvas rectangle onto the area
            // just below the picture. Save and the final Restore undo both this flip and the later
            // clip.
            args.Canvas.Scale(1, -1, 0, args.CanvasRectangle.Bottom);
            using (SKPaint gradientWhiteTransparentPaint = new SKPaint())
            {
                SKPoint bottomCenter = new SKPoint(0f, args.CanvasRectangle.Bottom);
                // The gradient runs from half-transparent white at the bottom edge to transparent
                // Size × density away. With Size 20 and density 2, it fades out 40 pixels below
                // the picture.
                SKPoint reflectionSizeCenter = new SKPoint(0f, args.CanvasRectangle.Bottom - (float)(Size * args.Density));
                SKColor[] gradientColors = new SKColor[] { SKColors.White.WithAlpha(128), SKColors.Transparent };
                gradientWhiteTransparentPaint.Shader = SKShader.CreateLinearGradient(bottomCenter, reflectionSizeCenter, gradientColors, null, SKShaderTileMode.Clamp);

                args.Canvas.DrawRect(args.CanvasRectangle, gradientWhiteTransparentPaint);
            }

            using (SKPaint blurPaint = new SKPaint())
            {
                float blurSigma = SKMaskFilter.ConvertRadiusToSigma(4f * args.Density);
                blurPaint.MaskFilter = SKMaskFilter.CreateBlur(SKBlurStyle.Normal, blurSigma);
                // SrcIn draws the blurred image only where the gradient already has alpha, scaled
                // by that alpha, so the reflection fades along with the gradient.
                blurPaint.BlendMode = SKBlendMode.SrcIn;
                args.Canvas.ClipRect(args.CanvasRectangle, SKClipOperation.Intersect, false);
                args.Canvas.DrawImage(args.Image, args.CanvasRectangle, blurPaint);
            }

            args.Canvas.Restore();
        }



        public void PrePaint(ImageTransformationArgs args)
        {
        }

        public void Transform(ImageTransformationArgs args)
        {
        }
    }
}
