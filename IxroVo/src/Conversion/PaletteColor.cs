using System;
using Microsoft.Maui.Graphics.Converters;
using D = Microsoft.Maui.Controls;
using X = Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Retrieves a color from the application color palette.
    /// </summary>
    [D.ContentProperty( "ColorName" )]
	public class PaletteColor : X.IMarkupExtension<Microsoft.Maui.Graphics.Color>
	{
        /// <summary>
        /// The name of the color to be used.
        /// </summary>
        public string ColorName { get; set; }

        /// <summary>
        /// Provides the value of the converter.
        /// </summary>
        /// <param name="serviceProvider">The parent service provider</param>
        /// <returns>The <see cref="Microsoft.Maui.Graphics.Color"/> value from the palette.</returns>
        public Microsoft.Maui.Graphics.Color ProvideValue( IServiceProvider serviceProvider)
		{
            var palette = AppState.Current.ColorPalette;

            // A name missing from the palette throws, so typos show up at load time instead of
            // giving a blank colour.
            if ( palette.ContainsKey( ColorName ) )
            {
                var color = palette[ColorName];

                // Palette entries are strings in a format the MAUI colour converter reads.
                return ( Microsoft.Maui.Graphics.Color ) new ColorTypeConverter().ConvertFromInvariantString( color );
            }

            throw new InvalidOperationException( $"Cannot convert \"{ColorName}\" into {typeof( Microsoft.Maui.Graphics.Color )}" );
		}

		/// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue( IServiceProvider serviceProvider)
		{
            return ( this as X.IMarkupExtension<Microsoft.Maui.Graphics.Color> ).ProvideValue( serviceProvider );
        }
	}
}
