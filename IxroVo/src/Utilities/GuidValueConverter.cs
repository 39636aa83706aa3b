using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a <see cref="Guid"/> to its text and back; text that is not a Guid gives <see cref="Guid.Empty"/>.
    /// </summary>
    public class GuidValueConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value?.ToString();
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return Guid.TryParse( value?.ToString(), out var guid ) ? guid : Guid.Empty;
        }
    }
}
