using System.Globalization;
using IxroVo.Lava;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Renders a string as a Lava template with the common merge fields.
    /// </summary>
    public class LavaValueConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return value is string text ? text.ResolveMergeFields( LavaHelper.GetCommonMergeFields() ) : value;
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
