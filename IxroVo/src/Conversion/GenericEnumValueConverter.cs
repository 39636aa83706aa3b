using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using System;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Provides a converter that can be used to show the
    /// display name of an enum.
    /// </summary>
	public class GenericEnumValueConverter : X.IMarkupExtension<D.IValueConverter>
	{
		/// <summary>
		/// Converts the provided enum value to the display value
		/// </summary>
		/// <param name="serviceProvider">The parent service provider</param>
		/// <returns></returns>
		public D.IValueConverter ProvideValue( IServiceProvider serviceProvider )
		{
			// This converter takes no settings, so every use gets an identical one.
			return new EnumValueConverter();
		}

		/// <inheritdoc/>
		object X.IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
		{
			return ( this as X.IMarkupExtension<D.IValueConverter> ).ProvideValue( serviceProvider );
		}
	}
}
