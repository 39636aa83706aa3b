/*
 * Carries the canvas, paint, image and density handed to each transformation. The canvas and paint
 * are shared, so a change one transformation makes to them reaches the drawing that follows.
 */
using SkiaSharp;

namespace IxroVo.Cms
{
    public class ImageTransformationArgs
    {
        public float Density { get; private set; }
        public SKPaint Paint { get; private set; }
        public SKCanvas Canvas { get; private set; }
        public SKImage Image { get; private set; }
        public SKRect CanvasRectangle { get; set; }
        public int FrameWidth { get; set; }
        public int FrameHeight { get; set; }

        public ImageTransformationArgs(SKCanvas canvas, SKPaint paint, SKImage image, float density)
        {
            Canvas = canvas;
            Paint = paint;
            Image = image;
            Density = density;
        }
    }
}
