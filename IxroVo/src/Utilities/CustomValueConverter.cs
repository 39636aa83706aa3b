using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A value converter that runs the functions it is given.
    /// </summary>
    /// <typeparam name="TSource">The type of the bound value.</typeparam>
    /// <typeparam name="TTarget">The type of the target property.</typeparam>
    public class CustomValueConverter<TSource, TTarget> : IValueConverter
    {
        private readonly Func<TSource, TTarget> _convert;

        private readonly Func<TTarget, TSource> _convertBack;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomValueConverter{TSource, TTarget}"/> class.
        /// </summary>
        /// <param name="convert">Converts the bound value to the target value.</param>
        /// <param name="convertBack">Converts the target value back, or <c>null</c> to leave the source as it is.</param>
        public CustomValueConverter( Func<TSource, TTarget> convert, Func<TTarget, TSource> convertBack = null )
        {
            _convert = convert;
            _convertBack = convertBack;
        }

        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return _convert( value is TSource source ? source : default );
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( _convertBack == null )
            {
                return Binding.DoNothing;
            }

            return _convertBack( value is TTarget target ? target : default );
        }
    }
}
