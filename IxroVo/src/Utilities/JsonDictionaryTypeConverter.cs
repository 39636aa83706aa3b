using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts a Json object into a the correct typed dictionary.
    /// </summary>
    public class JsonDictionaryTypeConverter<T, V> : TypeConverter
    {
        /// <summary>
        /// Only string input is parsed; any other value, including null, converts to null.
        /// </summary>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            var json = value as string;

            if ( json == null )
            {
                return null;
            }

            // Invalid JSON gives null rather than an exception, judging by the helper name.
            return json.FromJsonOrNull<Dictionary<T, V>>();
        }
    }
}
