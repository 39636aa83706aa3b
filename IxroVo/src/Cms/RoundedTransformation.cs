/*
 * Clips the image to a rectangle or rounded rectangle and can stroke a border along the same
 * shape. Transform applies the clip before the image is drawn. PostPaint then rebuilds the
 * identical path through GetClipPath for the border, so the clip and the border share the same
 * bounds and radii.
 */
using System;
using Microsoft.Maui;

using Microsoft.Maui.Graphics;

using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace IxroVo.Cms
{
    public class RoundedTransformation : IImageTransformation
    {
        public CornerRadius CornerRadius { get; set; }
        public float BorderSize { get; set; }
        public Color BorderColor { get; set; }
        public Rect GetAdditionalSpaceRequired(double density)
        {
            return Rect.Zero;
        }

        public void PrePaint(ImageTransformationArgs args)
        {
        }

        public void Transform(ImageTransformationArgs args)
        {
            args.Canvas.ClipPath(GetClipPath(args), SKClipOperation.Intersect, false);
        }

        public void PostPaint(ImageTransformationArgs args)
        {
            if (BorderSize > 0 && BorderColor != null)
            {
                SKPath borderClipPath = GetClipPath(args);
                using (SKPaint paint = new SKPaint())
                {
                    paint.Color = BorderColor.ToSKColor();
                    // A stroke is centred on its path, so doubling the width puts BorderSize ×
                    // density inside the shape. BorderSize 1 at density 3 gives a 6-pixel stroke
                    // with 3 pixels inside.
                    paint.StrokeWidth = BorderSize * 2 * args.Density;
                    paint.Style = SKPaintStyle.Stroke;
                    args.Canvas.DrawPath(borderClipPath, paint);
                }
            }
        }

	    private SKPath GetClipPath(ImageTransformationArgs args)
	    {
		    SKPath path = new SKPath();

		    // With no rounded corner, the path is the canvas rectangle as is, without the frame
		    // clamping used below.
		    if ( CornerRadius.TopLeft == 0
		         && CornerRadius.TopRight == 0
		         && CornerRadius.BottomLeft == 0
		         && CornerRadius.BottomRight == 0 )
		    {
			    path.AddRect( args.CanvasRectangle );
		    }
		    else
		    {
			    // Radii are scaled by density and listed in the upper-left, upper-right,
			    // lower-right, lower-left order that SetRectRadii expects.
			    SKPoint[] radii = new SKPoint[ 4 ]
			    {
				    new SKPoint( ( float ) CornerRadius.TopLeft * args.Density,
				        ( float ) CornerRadius.TopLeft * args.Density ),
				    new SKPoint(
				        ( float ) CornerRadius.TopRight * args.Density,
				        ( float ) CornerRadius.TopRight * args.Density ),
				    new SKPoint(
				        ( float ) CornerRadius.BottomRight * args.Density,
				        ( float ) CornerRadius.BottomRight * args.Density ),
				    new SKPoint(
				        ( float ) CornerRadius.BottomLeft * args.Density,
				        ( float ) CornerRadius.BottomLeft * args.Density ),
			    };

			    SKRoundRect rr = new SKRoundRect();
			    // The rectangle is clamped to the frame so rounded corners stay visible when the
			    // image extends past it. A canvas rectangle from -50 to 250 in a 200-wide frame is
			    // rounded over 0..200.
			    var clipRect = new SKRect( Math.Max( 0, args.CanvasRectangle.Left ), Math.Max( 0, args.CanvasRectangle.Top ),
				    Math.Min( args.FrameWidth, args.CanvasRectangle.Right ), Math.Min( args.FrameHeight, args.CanvasRectangle.Bottom ) );

			    rr.SetRectRadii( clipRect, radii );
			    path.AddRoundRect( rr );
		    }

		    return path;
	    }
    }
}
