using System.ComponentModel;
using System.Globalization;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Converts the text of a XAML attribute to a nullable <see cref="Guid"/>; blank text gives <c>null</c>.
    /// </summary>
    public class NullableGuidTypeConverter : TypeConverter
    {
        /// <inheritdoc/>
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
        }

        /// <inheritdoc/>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            if ( value is string text )
            {
                return Guid.TryParse( text, out var guid ) ? guid : ( Guid? ) null;
            }

            return base.ConvertFrom( context, culture, value );
        }
    }
}
