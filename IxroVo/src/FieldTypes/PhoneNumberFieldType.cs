using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// With more than one country code, the value takes the form "+CC number". Otherwise it is the
    /// bare number.
    /// </summary>
    [RockField( "Rock.Field.Types.PhoneNumberFieldType" )]
    [Guid( "6B1908EC-12A2-463A-A7BD-970CE0FAF097" )]
    public class PhoneNumberFieldType : FieldType
    {
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            return new PhoneNumberBox();
        }

        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is PhoneNumberBox phoneField )
            {
                // Duplicate country codes across formats count once, so two formats that both use
                // "1" still give a bare number.
                bool hasMultipleCountryCodes = AppState.Current.PhoneFormats
                    .Select( fmt => fmt.CountryCode )
                    .Distinct()
                    .Count() > 1;

                // An empty number gives an empty string even when a country code is selected, so
                // the code alone is never saved.
                if ( string.IsNullOrEmpty( phoneField.PhoneNumber ) )
                {
                    return string.Empty;
                }

                if ( hasMultipleCountryCodes )
                {
                    return "+" + phoneField.CountryCode + " " + phoneField.PhoneNumber;
                }
                else
                {
                    return phoneField.PhoneNumber;
                }
            }
            else
            {
                return null;
            }
        }

        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is PhoneNumberBox phoneField )
            {
                /*
                 * Expected Phone Number format is "+1 111 111 1111" if there are more than one Phone Number Formats
                 * available on the mobile app. Otherwise the value may be just the phone number. A leading
                 * country code is matched against the available formats.
                 */

                string countryCode = null;
                value = value ?? string.Empty;

                if ( value.StartsWith( "+" ) )
                {
                    value = value.Substring( 1 );

                    // The longest matching prefix wins. For "+1242 555" with codes "1" and "1242",
                    // the code is "1242" and the number is "555".
                    countryCode = AppState.Current.PhoneFormats
                        .Select( fmt => fmt.CountryCode )
                        .Distinct()
                        .Where( c => value.StartsWith( c ) )
                        .OrderByDescending( c => c.Length )
                        .FirstOrDefault();

                    if ( countryCode != null )
                    {
                        value = value.Substring( countryCode.Length ).TrimStart();
                    }
                }

                // If no code matches, the first configured format's code is used. If there are no
                // formats, the code is an empty string.
                phoneField.CountryCode = countryCode ?? AppState.Current.PhoneFormats.FirstOrDefault()?.CountryCode ?? string.Empty;
                // Any space after the code is removed from the number.
                phoneField.PhoneNumber = value;
            }
        }

        public override void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, Action callback )
        {
            ( ( View ) field ).PropertyChanged += ( s, e ) =>
            {
                // A change to either part counts as a change of value, because both are written
                // into the saved string.
                if ( e.PropertyName == nameof( PhoneNumberBox.CountryCode )
                    || e.PropertyName == nameof( PhoneNumberBox.PhoneNumber ) )
                {
                    callback.Invoke();
                }
            };
        }
    }
}
