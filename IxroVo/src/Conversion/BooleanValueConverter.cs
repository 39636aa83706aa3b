using System;
using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Converts based on a boolean value
    /// </summary>
    public class BooleanValueConverter : X.IMarkupExtension<D.IValueConverter>
    {
        /// <summary>
        /// Gets or sets the value that is "True", which can
        /// be any type
        /// </summary>
        public object True { get; set; }

        /// <summary>
        /// Gets or sets the value that is "False", which can
        /// be any type
        /// </summary>
        public object False { get; set; }

		/// <inheritdoc/>
        public D.IValueConverter ProvideValue( IServiceProvider serviceProvider )
		{
			// Only an exact true selects True; false gives False.
			return new CustomValueConverter<bool, object>( value =>
			{
				return value == true
					? True
					: False;
			} );
		}

		/// <inheritdoc/>
		object X.IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
		{
			return ( this as X.IMarkupExtension<D.IValueConverter> ).ProvideValue( serviceProvider );
		}
	}
}
