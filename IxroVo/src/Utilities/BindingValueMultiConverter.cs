using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Passes the bound values through as an array; registered as an application resource
    /// so XAML sent by the server can name it.
    /// </summary>
    public class BindingValueMultiConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            return values;
        }

        /// <inheritdoc/>
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            return value as object[];
        }
    }
}
