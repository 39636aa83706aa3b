using System.Collections.Generic;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using DatePicker = IxroVo.Cms.DatePicker;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.DateFieldType" )]
    [Guid( "6B6AA175-4758-453F-8D83-FCD8044B5F36" )]
    public class DateFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            return new DatePicker();
        }

        /// <summary>
        /// Gets the value from the editable field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>A string that represents the value to be sent to the server.</returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is DatePicker datePicker )
            {
                if ( datePicker.SelectedDate.HasValue )
                {
                    // The round-trip "o" format keeps full precision and the time zone kind for
                    // the server.
                    return datePicker.SelectedDate.Value.ToString( "o" );
                }
                else
                {
                    return string.Empty;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the editable values of the field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The value to be displayed.</param>
        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is DatePicker datePicker )
            {
                // A value that does not parse gives null, which clears the picker.
                datePicker.SelectedDate = value.AsDateTime();
            }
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
            var result = string.Empty;
            var dateValue = value.AsDateTime();

            if ( dateValue.HasValue )
            {
                result = dateValue.Value.ToShortDateString();

                // The short date is set first so that it stays the result when no format is
                // configured.
                var format = configurationValues.GetValueOrNull( DateFieldType.ConfigurationKeys.Format );
                if ( !string.IsNullOrEmpty( format ) )
                {
                    try
                    {
                        // An invalid custom format string throws FormatException, which is caught
                        // and replaced by the short date.
                        result = dateValue.Value.ToString( format );
                    }
                    catch
                    {
                        result = dateValue.Value.ToShortDateString();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the field view and prepares the control to call the notification
        /// callback when the value has been changed.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="callback">The callback.</param>
        public override void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, System.Action callback )
        {
            ( ( Microsoft.Maui.Controls.View ) field ).PropertyChanged += ( s, e ) =>
            {
                if ( e.PropertyName == nameof( DatePicker.SelectedDate ) )
                {
                    callback();
                }
            };
        }

        public static class ConfigurationKeys
        {
            public const string Format = "format";
        }
    }
}
