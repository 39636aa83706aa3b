/*
 * Reduces image colour by setting a colour-matrix filter on the shared paint, so the filter
 * affects what is later drawn with that paint. No extra space or pre- or post-painting is needed.
 */
using System;
using Microsoft.Maui.Graphics;

using SkiaSharp;

namespace IxroVo.Cms
{
    public class GrayscaleTransformation : IImageTransformation
    {
        public double Saturation { get; set; }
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
            float saturation = (float)Math.Min(1, Math.Max(-1, Saturation));
            float saturationDifference = 1 - saturation;

            const float calcR = 0.21f;
            const float calcG = 0.72f;
            const float calcB = 0.07f;

            // Each output channel is saturation times its own input plus (1 - saturation) times
            // 0.21R + 0.72G + 0.07B. At 0 every channel gets that weighted sum, giving gray; at 1
            // the matrix is the identity. Alpha passes through unchanged.
            args.Paint.ColorFilter = SKColorFilter.CreateColorMatrix(new[]{
                (saturationDifference * calcR) + saturation, (saturationDifference * calcG), (saturationDifference * calcB), 0, 0,
                (saturationDifference * calcR), (saturationDifference * calcG) + saturation, (saturationDifference * calcB), 0, 0,
                (saturationDifference * calcR), (saturationDifference * calcG), (saturationDifference * calcB) + saturation, 0, 0,
                0, 0, 0, 1, 0,
            });
        }
    }
}
