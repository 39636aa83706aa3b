using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts an enum value to its name split into words, e.g. <c>NotAttending</c> to "Not Attending", and back.
    /// </summary>
    public class EnumValueConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value is Enum ? System.Text.RegularExpressions.Regex.Replace( value.ToString(), "(?<=[a-z])(?=[A-Z])", " " ) : value?.ToString();
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            var enumType = Nullable.GetUnderlyingType( targetType ) ?? targetType;

            return Enum.TryParse( enumType, value?.ToString().Replace( " ", string.Empty ), out var result ) ? result : null;
        }
    }
}
