using System.Collections.Generic;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.CurrencyFieldType" )]
    [Guid( "3EE69CBC-35CE-4496-88CC-8327A447603F" )]
    public class CurrencyFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // The view alone is defined here; reading and writing the value uses the base
            // FieldType behavior.
            return new CurrencyBox();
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
                // Text that is not a number is shown unchanged, not blanked.
                return value;
            }

            // "C" uses the current culture's currency symbol and decimals, for example 12.5 shows
            // as $12.50 under en-US.
            return decimalValue.Value.ToString( "C" );
        }
    }
}
