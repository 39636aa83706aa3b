namespace IxroVo.Utilities
{
    /// <summary>
    /// The default color palette: named colors in intensities from 50 (palest) to 900 (darkest),
    /// each derived from the color's 500 intensity.
    /// </summary>
    public static class ColorPalette
    {
        private static readonly (string Name, string Base)[] _baseColors =
        {
            ("Gray", "#6b7280"), ("Red", "#ef4444"), ("Orange", "#f97316"), ("Yellow", "#eab308"),
            ("Green", "#22c55e"), ("Teal", "#14b8a6"), ("Blue", "#3b82f6"), ("Indigo", "#6366f1"),
            ("Purple", "#a855f7"), ("Pink", "#ec4899")
        };

        private static readonly (int Intensity, float Luminosity)[] _intensities =
        {
            (50, 0.97f), (100, 0.94f), (200, 0.86f), (300, 0.76f), (400, 0.66f),
            (500, -1f), (600, 0.45f), (700, 0.37f), (800, 0.29f), (900, 0.21f)
        };

        /// <summary>
        /// Gets the colors of the palette.
        /// </summary>
        public static IReadOnlyList<ColorMap> ColorMaps { get; } = _baseColors
            .Select( c => new ColorMap( c.Name, _intensities
                .Select( i => new ColorSaturation( i.Intensity, i.Luminosity < 0 ? c.Base : Color.FromArgb( c.Base ).WithLuminosity( i.Luminosity ).ToHex().ToLower() ) )
                .ToList() ) )
            .ToList();
    }

    /// <summary>
    /// A named color of the palette and its intensities.
    /// </summary>
    /// <param name="Color">The name of the color.</param>
    /// <param name="ColorSaturations">The intensities of the color.</param>
    public record ColorMap( string Color, IReadOnlyList<ColorSaturation> ColorSaturations );

    /// <summary>
    /// One intensity of a palette color.
    /// </summary>
    /// <param name="Intensity">The intensity, from 50 to 900.</param>
    /// <param name="ColorValue">The color as <c>#rrggbb</c>.</param>
    public record ColorSaturation( int Intensity, string ColorValue );
}
