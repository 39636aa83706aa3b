using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts several boolean values to <c>true</c> when at least one of them is true.
    /// </summary>
    public class AnyTrueMultiConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            return values != null && values.Any( v => v is bool b && b );
        }

        /// <inheritdoc/>
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
