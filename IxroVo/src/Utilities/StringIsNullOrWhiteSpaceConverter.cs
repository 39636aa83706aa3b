using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a string to <c>true</c> when it is null, empty or only white space.
    /// </summary>
    public class StringIsNullOrWhiteSpaceConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return string.IsNullOrWhiteSpace( value?.ToString() );
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
