using IxroVo.Enums;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A color given as CSS text, with helpers to derive a readable pair of colors from it.
    /// </summary>
    public class RockColor
    {
        /// <summary>
        /// Gets the red part, 0 to 255.
        /// </summary>
        public double R { get; }

        /// <summary>
        /// Gets the green part, 0 to 255.
        /// </summary>
        public double G { get; }

        /// <summary>
        /// Gets the blue part, 0 to 255.
        /// </summary>
        public double B { get; }

        /// <summary>
        /// Gets the opacity, 0 to 1.
        /// </summary>
        public double Alpha { get; }

        /// <summary>
        /// Gets the color as <c>#rrggbb</c>.
        /// </summary>
        public string Hex => ToHex();

        /// <summary>
        /// Initializes a new instance of the <see cref="RockColor"/> class from CSS text such as
        /// <c>#ee7624</c> or <c>rgb(238,118,36)</c>; text that is not a color gives black.
        /// </summary>
        /// <param name="color">The color text.</param>
        public RockColor( string color )
            : this( Color.TryParse( color?.Trim(), out var parsed ) ? parsed : Colors.Black )
        {
        }

        private RockColor( Color color )
        {
            R = Math.Round( color.Red * 255 );
            G = Math.Round( color.Green * 255 );
            B = Math.Round( color.Blue * 255 );
            Alpha = color.Alpha;
        }

        /// <summary>
        /// Gets the color as <c>#rrggbb</c>.
        /// </summary>
        /// <returns>The hex text.</returns>
        public string ToHex()
        {
            return $"#{( int ) R:x2}{( int ) G:x2}{( int ) B:x2}";
        }

        /// <summary>
        /// Derives a background and a foreground color of the same hue: a pale background with a
        /// dark foreground for the light scheme, and the reverse for the dark scheme.
        /// </summary>
        /// <param name="color">The base color.</param>
        /// <param name="colorScheme">The color scheme.</param>
        /// <returns>The pair of colors.</returns>
        public static RockColorPair CalculateColorPair( RockColor color, ColorScheme colorScheme )
        {
            var baseColor = new Color( ( float ) ( color.R / 255 ), ( float ) ( color.G / 255 ), ( float ) ( color.B / 255 ) );
            var pale = new RockColor( baseColor.WithLuminosity( 0.88f ) );
            var dark = new RockColor( baseColor.WithLuminosity( 0.22f ) );

            return colorScheme == ColorScheme.Dark
                ? new RockColorPair { BackgroundColor = dark, ForegroundColor = pale }
                : new RockColorPair { BackgroundColor = pale, ForegroundColor = dark };
        }
    }

    /// <summary>
    /// A background color and the foreground color that reads well on it.
    /// </summary>
    public class RockColorPair
    {
        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        public RockColor BackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the foreground color.
        /// </summary>
        public RockColor ForegroundColor { get; set; }
    }
}
