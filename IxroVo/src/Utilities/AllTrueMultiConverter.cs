using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts several boolean values to <c>true</c> when every one of them is true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Gets or sets the value given when every value is true.
        /// </summary>
        public object TrueValue { get; set; } = true;

        /// <summary>
        /// Gets or sets the value given otherwise.
        /// </summary>
        public object FalseValue { get; set; } = false;

        /// <inheritdoc/>
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            return values != null && values.All( v => v is bool b && b ) ? TrueValue : FalseValue;
        }

        /// <inheritdoc/>
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
