using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a string to <c>true</c> when it has any text other than white space.
    /// </summary>
    public class StringIsNotNullOrWhiteSpaceConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return !string.IsNullOrWhiteSpace( value?.ToString() );
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
