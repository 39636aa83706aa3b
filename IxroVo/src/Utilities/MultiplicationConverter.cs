using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Multiplies a number by a fixed value.
    /// </summary>
    public class MultiplicationConverter : IValueConverter
    {
        private readonly double _multiplier;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiplicationConverter"/> class.
        /// </summary>
        /// <param name="multiplier">The value the number is multiplied by.</param>
        public MultiplicationConverter( double multiplier )
        {
            _multiplier = multiplier;
        }

        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return System.Convert.ToDouble( value ?? 0, CultureInfo.InvariantCulture ) * _multiplier;
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return _multiplier == 0 ? 0 : System.Convert.ToDouble( value ?? 0, CultureInfo.InvariantCulture ) / _multiplier;
        }
    }
}
