using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Passes the bound value through unchanged; registered as an application resource
    /// so XAML sent by the server can name it.
    /// </summary>
    public class BindingValueConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value;
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value;
        }
    }
}
