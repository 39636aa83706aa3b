// Stands in for SkiaSharp.Extended's SKSvg (SkiaSharp.Extended.Svg, not served here): loads an SVG
// document into an SKPicture by handing on to the served Svg.Skia.

namespace SkiaSharp.Extended.Svg
{
    /// <summary>
    /// An SVG document loaded as a SkiaSharp picture.
    /// </summary>
    public class SKSvg
    {
        /// <summary>
        /// The picture the last <see cref="Load"/> produced.
        /// </summary>
        public SKPicture Picture { get; private set; }

        /// <summary>
        /// The size of the document's canvas (its width and height, or its view box).
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// Reads an SVG document and draws it into <see cref="Picture"/>.
        /// </summary>
        /// <param name="stream">The SVG text.</param>
        /// <returns>The picture.</returns>
        public SKPicture Load( Stream stream )
        {
            Picture = new global::Svg.Skia.SKSvg().Load( stream ) ?? throw new FormatException( "The stream is not an SVG document." );
            CanvasSize = Picture.CullRect.Size;

            return Picture;
        }
    }
}
