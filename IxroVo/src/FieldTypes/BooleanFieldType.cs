using System.Collections.Generic;

using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.BooleanFieldType" )]
    [Guid( "1EDAFDED-DFE6-4334-B019-6EECBA89E05A" )]
    public class BooleanFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            var picker = new Picker();
            var trueText = configurationValues.GetValueOrNull( BooleanFieldType.ConfigurationKeys.TrueText );
            var falseText = configurationValues.GetValueOrNull( BooleanFieldType.ConfigurationKeys.FalseText );

            // The blank first item lets the user leave the value unset instead of forcing yes or
            // no.
            picker.Items.Add( new PickerItem() );
            // Item values are Boolean.ToString output, "False" and "True", which SetEditValue
            // selects by the same text.
            picker.Items.Add( new PickerItem( falseText.IsNotNullOrWhiteSpace() ? falseText : "No", false.ToString() ) );
            picker.Items.Add( new PickerItem( trueText.IsNotNullOrWhiteSpace() ? trueText : "Yes", true.ToString() ) );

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
                // With no selection, an empty string is returned, which means unset and is
                // distinct from "False".
                return picker.SelectedItem?.Value ?? string.Empty;
            }

            // A null result marks a control this field type did not create.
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
                // A value that does not parse as a boolean leaves the current selection as it is.
                var newValue = value.AsBooleanOrNull();

                if ( newValue.HasValue )
                {
                    picker.SetSelection( newValue.ToString() );
                }
            }
        }

        /// <summary>
        /// Gets the filter control to use when showing filter controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for filtering this field type.</returns>
        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            return this.GetEditView( configurationValues );
        }

        /// <summary>
        /// Gets the value of the filter. This value is an encoded string that will
        /// be passed to the <see cref="IFilter.SetFilterEditValue(IxroVo.UI.IRockField, Dictionary{string, string}, List{string})"/> method.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>A encoded string value that will be passed to <see cref="FieldType.SetFilterEditValue(IxroVo.UI.IRockField, Dictionary{string, string}, List{string})" />.</returns>
        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // The filter is always encoded as [comparison type, value]; SetFilterEditValue reads
            // index 1.
            return new List<string> { ComparisonType.EqualTo.ConvertToInt().ToString(), GetEditValue( field, configurationValues ) }; ;
        }

        /// <summary>
        /// Sets the filter to be displayed by a control.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="values">The encoded string values, as returned by <see cref="FieldType.GetFilterEditValue(IxroVo.UI.IRockField, Dictionary{string, string})" />.</param>
        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            // Lists with fewer than two entries are ignored, because the value sits at index 1.
            if ( field is Picker picker && values != null && values.Count >= 2 )
            {
                picker.SelectedValue = values[1];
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
            // Check if the value is a boolean value.
            var booleanValue = value.AsBooleanOrNull();
            // Any value that is not a boolean shows as blank rather than as the raw text.
            if ( booleanValue.HasValue )
            {
                // Return the True/False text value.
                if ( booleanValue.Value )
                {
                    // Only a missing key falls back to "Yes" here; unlike the edit view, a blank
                    // configured text is shown as blank.
                    return configurationValues.GetValueOrNull( BooleanFieldType.ConfigurationKeys.TrueText ) ?? "Yes";
                }
                else
                {
                    return configurationValues.GetValueOrNull( BooleanFieldType.ConfigurationKeys.FalseText ) ?? "No";
                }
            }

            // The value is not a boolean value.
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
                // Only selection changes trigger the callback; other property changes on the
                // control are ignored.
                if ( e.PropertyName == nameof( Picker.SelectedValue ) )
                {
                    callback();
                }
            };
        }

        public static class ConfigurationKeys
        {
            /// <summary>
            /// These keys must match the configuration keys the server sends for this field type.
            /// </summary>
            public const string TrueText = "truetext";
            public const string FalseText = "falsetext";
        }
    }
}
