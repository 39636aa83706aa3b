using System.ComponentModel;
using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts the text of a XAML attribute to a <see cref="Guid"/>.
    /// </summary>
    public class GuidTypeConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
        }

        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            return value is string text ? Guid.Parse( text ) : base.ConvertFrom( context, culture, value );
        }
    }
}
