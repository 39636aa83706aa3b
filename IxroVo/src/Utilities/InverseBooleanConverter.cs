using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a boolean to its opposite, both ways.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return !( value is bool b && b );
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return !( value is bool b && b );
        }
    }
}
