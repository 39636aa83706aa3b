using System;
using System.Globalization;

using D = Microsoft.Maui.Controls;

using X = Microsoft.Maui.Controls.Xaml;

namespace IxroVo.Conversion
{
    /// <summary>
    /// Converts string content to a nullable GUID.
    /// </summary>
    public class NullableGuidConverter : X.IMarkupExtension<D.IValueConverter>
    {
        /// <summary>
        /// Returns a <see cref="NullableGuidValueConverter" />.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <returns></returns>
        public D.IValueConverter ProvideValue( IServiceProvider serviceProvider )
        {
            return new NullableGuidValueConverter();
        }

        /// <inheritdoc/>
        object X.IMarkupExtension.ProvideValue( IServiceProvider serviceProvider )
        {
            return ( this as X.IMarkupExtension<D.IValueConverter> ).ProvideValue( serviceProvider );
        }

        /// <summary>
        /// Value converter to take a string value and turn it into a nullable GUID. An empty string
        /// or whitespace only string will resolve to a null value.
        /// </summary>
        public class NullableGuidValueConverter : D.IValueConverter
        {
            /// <inheritdoc/>
            public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
            {
                // Accepts only targets that can hold a Guid, such as Guid or Guid?; other targets
                // throw.
                if ( !targetType.IsAssignableFrom( typeof( Guid ) ) )
                {
                    throw new InvalidOperationException( "The target must be a boolean" );
                }

                return value.ToStringSafe().AsGuidOrNull();
            }

            /// <inheritdoc/>
            public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
            {
                // Conversion is one way only.
                throw new NotSupportedException();
            }
        }
    }
}
