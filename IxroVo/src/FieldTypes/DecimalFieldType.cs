using System.Collections.Generic;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.DecimalFieldType" )]
    [Guid( "C757A554-3009-4214-B05D-CEA2B2EA6B8F" )]
    public class DecimalFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            return new NumberBox();
        }

        /// <summary>
        /// Formats a raw value from the server into the localized, human-readable
        /// value to be displayed in a list. No HTML is allowed in the return value,
        /// it must be plain text.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The attribute's value to be displayed.</param>
        /// <returns>A human-readable local value.</returns>
        public override string FormatValue( Dictionary<string, string> configurationValues, string value )
        {
            var decimalValue = value.AsDecimalOrNull();

            if ( decimalValue == null )
            {
                return value;
            }

            // "G29" drops trailing zeros without rounding, for example 12.500 shows as 12.5.
            return decimalValue.Value.ToString( "G29" );
        }
    }
}
