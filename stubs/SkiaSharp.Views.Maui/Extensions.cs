// Stands in for SkiaSharp.Views.Maui's Extensions class (the SkiaSharp.Views.Maui.Core package is
// not served here): conversion of MAUI colors to SkiaSharp colors.

using Microsoft.Maui.Graphics;

namespace SkiaSharp.Views.Maui
{
    /// <summary>
    /// Conversions between MAUI and SkiaSharp types.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Converts a MAUI color (0-1 components) to a SkiaSharp color (0-255 components).
        /// </summary>
        /// <param name="color">The MAUI color.</param>
        /// <returns>The same color as an <see cref="SKColor"/>.</returns>
        public static SKColor ToSKColor( this Color color )
        {
            return new SKColor( ( byte ) ( color.Red * 255 ), ( byte ) ( color.Green * 255 ), ( byte ) ( color.Blue * 255 ), ( byte ) ( color.Alpha * 255 ) );
        }
    }
}
