/*
 * Draws a byte array holding an encoded image as a circular, aspect-preserving picture on a
 * SkiaSharp surface. Setting ImageData asks for a redraw. OnPaintSurface then decodes the bytes,
 * fits the image inside the view, centers it, clips it to a circle and draws it.
 */
using System;
using System.Linq;

using Microsoft.Maui.Controls;

using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace IxroVo.Blocks.Crm
{
    public partial class PersonProfile
    {
        public class ImageCanvasView : SKCanvasView
        {
            /// <summary>
            /// Bindable so the edit sheet can bind it to the cropped photo bytes. A new array then
            /// reaches the view without any code in the page.
            /// </summary>
            public static readonly BindableProperty ImageDataProperty =
                BindableProperty.Create( nameof( ImageData ), typeof( byte[] ), typeof( ImageCanvasView ), defaultValue: null, propertyChanged: OnImageDataChanged );

            public byte[] ImageData 
            { 
                get => (byte[])GetValue( ImageDataProperty );
                set => SetValue( ImageDataProperty, value );
            }

            private static void OnImageDataChanged( BindableObject bindable, object oldValue, object newValue )
            {
                // Only a non-null array triggers InvalidateSurface. Setting the property to null
                // does not redraw, so whatever was painted last stays until the next paint pass.
                if ( newValue is byte[] )
                {
                    ( ( ImageCanvasView ) bindable ).InvalidateSurface();
                }
            }

            protected override void OnPaintSurface( SKPaintSurfaceEventArgs e )
            {
                base.OnPaintSurface( e );

                // Empty data clears the surface and returns without drawing.
                if ( ImageData == null || ImageData.Length == 0 )
                {
                    // Clearing here wipes the previous image, so an empty array shows a blank
                    // surface.
                    e.Surface.Canvas.Clear();
                    return;
                }

                var info = e.Info;
                var surface = e.Surface;
                var canvas = surface.Canvas;

                canvas.Clear();

                using ( var ms = new SKMemoryStream( ImageData ) )
                using ( var bitmap = SKBitmap.Decode( ms ) )
                {
                    // Calculate the destination rectangle to center the image in the canvas
                    var imageSize = new SKSize( bitmap.Width, bitmap.Height );
                    // The smaller of the two ratios makes the whole image fit. For a 200×100
                    // surface and a 400×400 image, the ratios are 0.5 and 0.25, so the scale is
                    // 0.25 and the image becomes 100×100. The destination rect is then
                    // (50,0)-(150,100).
                    var scaleFactor = Math.Min( info.Width / imageSize.Width, info.Height / imageSize.Height );
                    var scaledImageSize = new SKSize( imageSize.Width * scaleFactor, imageSize.Height * scaleFactor );
                    var destinationRect = new SKRect(
                        ( info.Width - scaledImageSize.Width ) / 2,
                        ( info.Height - scaledImageSize.Height ) / 2,
                        ( info.Width + scaledImageSize.Width ) / 2,
                        ( info.Height + scaledImageSize.Height ) / 2 );

                    // Set up paint options for antialiasing
                    var paint = new SKPaint
                    {
                        IsAntialias = true
                    };

                    // Create a circular clipping path
                    var clipPath = new SKPath();
                    // The radius is half the destination width, so for a square rect the circle
                    // touches all four edges. For a wide image the circle is taller than the drawn
                    // bitmap, and for a tall image it trims the top and bottom.
                    clipPath.AddCircle( destinationRect.MidX, destinationRect.MidY, destinationRect.Width / 2 );
                    canvas.ClipPath( clipPath, SKClipOperation.Intersect );

                    // Draw the scaled and centered image within the clipping path
                    canvas.DrawBitmap( bitmap, destinationRect, paint );
                }
            }
        }
    }
}
