using System;
using System.ComponentModel;

using IxroVo.Cms;

namespace IxroVo.Cms
{
    /// <summary>
    /// Converter to make the XAML `WatchMapParameters` markup work.
    /// </summary>
    public class WatchMapParametersTypeConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
        {
            // Whatever XAML supplies is turned into text as is, so the watch map string is stored
            // unparsed and never validated here.
            string watchMap = value.ToStringSafe();

            return new WatchMapParameters
            {
                WatchMap = watchMap
            };
        }
    }
}
