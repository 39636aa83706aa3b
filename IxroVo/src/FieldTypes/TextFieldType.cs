/*
 * Builds a TextBox editor from configuration, turning on password masking and a character limit
 * when configured, and reuses that editor for filtering. Filter values are a two-item list: a
 * Contains comparison code followed by the text. Reading and writing the text itself is left to
 * the inherited edit-value methods.
 */
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.TextFieldType" )]
    [Guid( "9C204CD0-1233-41C5-818A-C5DA439445AA" )]
    public class TextFieldType : FieldType
    {
        public static class ConfigurationKeys
        {
            public const string IsPassword = "ispassword";

            public const string MaxCharacters = "maxcharacters";

            public const string ShowCountDown = "showcountdown";
        }

        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            var textBox = new TextBox();

            // Masking is only ever turned on here, never off.
            if ( configurationValues.GetValueOrNull( TextFieldType.ConfigurationKeys.IsPassword.ToString() ).AsBoolean() )
            {
                textBox.IsPassword = true;
            }

            var maxLength = configurationValues.GetValueOrNull( TextFieldType.ConfigurationKeys.MaxCharacters.ToString() ).AsIntegerOrNull();
            // A value that yields no integer leaves MaxLength unset.
            if ( maxLength.HasValue )
            {
                textBox.MaxLength = maxLength.Value;
            }

            return textBox;
        }

        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            return this.GetEditView( configurationValues );
        }

        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            return new List<string>
            {
                IxroVo.Utilities.ComparisonType.Contains.ConvertToInt().ToString(),
                GetEditValue( field, configurationValues )
            };
        }

        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            // A list shorter than two is ignored, and only the text at index 1 is written back.
            if ( values != null && values.Count >= 2 )
            {
                this.SetEditValue( field, configurationValues, values[1] );
            }
        }
    }
}
