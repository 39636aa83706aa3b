/*
 * Mirrors the image by scaling the shared canvas before the image is drawn. It needs no extra
 * space and does nothing before or after painting.
 */
using Microsoft.Maui.Graphics;
using SkiaSharp;
namespace IxroVo.Cms
{
    public class FlipTransformation : IImageTransformation
    {
        public FlipDirection Direction { get; set; }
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
            float scaleX = 1, scaleY = 1, focusX = 0, focusY = 0;

            if (Direction == FlipDirection.Horizontal || Direction == FlipDirection.Both)
            {
                scaleX = -1;
                focusX = args.CanvasRectangle.MidX;
            }
            if (Direction == FlipDirection.Vertical || Direction == FlipDirection.Both)
            {
                scaleY = -1;
                focusY = args.CanvasRectangle.MidY;
            }

            // Scaling by -1 around the rectangle's midpoint keeps the flipped image in the same
            // place. With a rectangle spanning x 0..200, x = 20 maps to 100 - (20 - 100) = 180. An
            // axis left at scale 1 stays unchanged.
            args.Canvas.Scale(scaleX, scaleY, focusX, focusY);
        }
    }
}
