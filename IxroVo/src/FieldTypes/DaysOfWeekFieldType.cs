using System;
using System.Collections.Generic;
using System.Linq;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.DaysOfWeekFieldType" )]
    [Guid( "08943FF9-F2A8-4DB4-A72A-31938B200C8C" )]
    public class DaysOfWeekFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            var multiPicker = new MultiPicker();
            var dayVals = System.Enum.GetValues( typeof( System.DayOfWeek ) ).OfType<System.DayOfWeek>().ToList();

            foreach ( var item in dayVals )
            {
                multiPicker.Items.Add( new PickerItem( item.ToString(), ( ( int ) item ).ToString() ) );
            }

            return multiPicker;
        }

        /// <summary>
        /// Gets the value from the editable field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>A string that represents the value to be sent to the server.</returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is MultiPicker multiPicker )
            {
                // Days are stored as a comma-separated list of day numbers, for example Monday and
                // Friday give "1,5".
                return string.Join( ",", multiPicker.SelectedValues );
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
            if ( field is MultiPicker multiPicker )
            {
                // Empty entries are removed, so "1,,5" and a trailing comma do not add blank
                // selections.
                multiPicker.SelectedValues = value.Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries ).ToList();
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
            string[] daysVal = ( value ?? string.Empty ).Split( new[] { ',' }, StringSplitOptions.RemoveEmptyEntries );

            // Entries that are not integers become 0 through AsInteger and show as Sunday; for
            // example "1,5" shows as "Monday, Friday".
            return string.Join( ", ", daysVal.Select( v => ( ( System.DayOfWeek ) v.AsInteger() ).ToString() ) );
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
                if ( e.PropertyName == nameof( MultiPicker.SelectedValues ) )
                {
                    callback();
                }
            };
        }
    }
}
