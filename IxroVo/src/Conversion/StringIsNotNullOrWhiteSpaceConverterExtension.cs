using System;

using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;
using IxroVo.Utilities;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Converts a string value to a boolean of whether the string has
    /// any value.
    /// </summary>
    public class StringIsNotNullOrWhiteSpaceConverterExtension : X.IMarkupExtension<D.IValueConverter>
    {
        /// <inheritdoc/>
        public D.IValueConverter ProvideValue(IServiceProvider serviceProvider)
        {
            // Gives a converter returning whether the bound string has any text that is not
            // whitespace.
            return new StringIsNotNullOrWhiteSpaceConverter();
        }

        /// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as X.IMarkupExtension<D.IValueConverter>).ProvideValue(serviceProvider);
        }
    }
}
