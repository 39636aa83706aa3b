using System.Collections.Generic;
using System.Linq;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.DayOfWeekFieldType" )]
    [Guid( "7EDFA2DE-FDD3-4AC1-B356-1F5BFC231DAE" )]
    public class DayOfWeekFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            var picker = new Picker();
            // The enum order puts Sunday at 0 through Saturday at 6, and the item value is that
            // number.
            var dayVals = System.Enum.GetValues( typeof( System.DayOfWeek ) ).OfType<System.DayOfWeek>().ToList();

            picker.Items.Add( new PickerItem() );
            foreach ( var item in dayVals )
            {
                // Names come from the enum, so they are English whatever the device language.
                picker.Items.Add( new PickerItem( item.ToString(), ( ( int ) item ).ToString() ) );
            }

            return picker;
        }

        /// <summary>
        /// Gets the value from the editable field.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>A string that represents the value to be sent to the server.</returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is Picker picker )
            {
                return picker.SelectedItem?.Value ?? string.Empty;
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
            if ( field is Picker picker )
            {
                // The raw value is passed to the picker without checking, unlike the boolean type,
                // which parses first.
                picker.SetSelection( value );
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
            var dayVal = value.AsIntegerOrNull();

            if ( dayVal != null )
            {
                // Integers outside 0 to 6 have no enum name, so ToString gives the number itself,
                // for example "9".
                return ( ( System.DayOfWeek ) dayVal ).ToString();
            }

            return string.Empty;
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
                if ( e.PropertyName == nameof( Picker.SelectedValue ) )
                {
                    callback();
                }
            };
        }
    }
}
