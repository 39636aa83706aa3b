/*
 * Turns a bound DateTimeOffset into a local DateTime for controls, and turns the edited DateTime
 * back into a DateTimeOffset.
 */
using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a <see cref="DateTimeOffset"/> to a local <see cref="DateTime"/> and back.
    /// </summary>
    public class DateTimeOffsetToDateTimeConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( value is DateTimeOffset dateTimeOffset )
            {
                // Shifts to the device's time zone, so 12:00 +00:00 becomes 07:00 where the offset
                // is -05:00.
                return dateTimeOffset.LocalDateTime;
            }

            // A DateTime passes through unchanged, and anything else, including null, becomes
            // null.
            return value is DateTime ? value : null;
        }

        /// <inheritdoc/>
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
        {
            // The offset comes from the DateTime's Kind: Utc gives zero, while Local or
            // Unspecified gets the device's local offset.
            return value is DateTime dateTime ? new DateTimeOffset( dateTime ) : ( object ) null;
        }
    }
}
