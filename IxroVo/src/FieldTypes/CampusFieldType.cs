using System;
using System.Collections.Generic;
using System.Linq;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.Models;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.CampusFieldType" )]
    [Guid( "1B71FEF4-201F-4D53-8C60-2DF21F1985ED" )]
    public class CampusFieldType : FieldType
    {
        /// <summary>
        /// Gets the editable field to use when showing edit controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for editing this field type.</returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // When a configured campus list is present it drives the picker; otherwise the
            // built-in campus picker is used.
            if ( configurationValues.ContainsKey( CampusFieldType.ConfigurationKeys.Values ) )
            {
                var picker = new Picker();
                var values = GetConfiguredListValues( configurationValues[CampusFieldType.ConfigurationKeys.Values] );

                picker.Items.Add( new PickerItem() );
                foreach ( var value in values )
                {
                    picker.Items.Add( new PickerItem( value.Text, value.Value ) );
                }

                return picker;
            }
            else
            {
                var picker = new CampusPicker();

                return picker;
            }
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
                // With no selection this returns null, where the campus picker branch returns an
                // empty string.
                return picker.SelectedValueAsGuid?.ToString() ?? null;
            }
            else if ( field is CampusPicker campusPicker )
            {
                return campusPicker.SelectedValueAsGuid?.ToString() ?? string.Empty;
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
                // SingleOrDefault throws if two items share the same value ignoring case; no match
                // clears the selection.
                picker.SelectedItem = picker.Items.SingleOrDefault( c => c.Value.Equals( value, StringComparison.OrdinalIgnoreCase ) );
            }
            else if ( field is CampusPicker campusPicker )
            {
                campusPicker.SelectedItem = campusPicker.Items.SingleOrDefault( c => c.Value.Equals( value, StringComparison.OrdinalIgnoreCase ) );
            }
        }

        /// <summary>
        /// Gets the filter control to use when showing filter controls in the UI.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns>The control to be rendered for filtering this field type.</returns>
        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            var checkBoxList = new SwitchList();

            // A missing values key is passed on as null, so the result depends on
            // GetConfiguredListValues handling it.
            var values = GetConfiguredListValues( configurationValues.GetValueOrNull( CampusFieldType.ConfigurationKeys.Values ) );
            foreach ( var value in values )
            {
                checkBoxList.Options.Add( new Parameter
                {
                    Name = value.Text,
                    Value = value.Value,
                } );
            }

            return checkBoxList;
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
            if ( field is SwitchList checkBoxList )
            {
                // The selected values go out as one delimited string, which SetFilterEditValue
                // splits again.
                return new List<string> { checkBoxList.SelectedValueText };
            }

            // Default to empty string which matches nothing.
            return new List<string> { string.Empty };
        }

        /// <summary>
        /// Sets the filter to be displayed by a control.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="values">The encoded string values, as returned by <see cref="FieldType.GetFilterEditValue(IxroVo.UI.IRockField, Dictionary{string, string})" />.</param>
        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            if ( field is SwitchList checkBoxList && values != null && values.Count >= 1 )
            {
                // The split drops empty entries, so an empty string selects nothing.
                checkBoxList.SelectedValues = values[0].SplitDelimitedValues( true );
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
            System.Guid? guid = value.AsGuidOrNull();
            if ( guid.HasValue )
            {
                if ( configurationValues.ContainsKey( CampusFieldType.ConfigurationKeys.Values ) )
                {
                    // Items are compared as GUIDs, so differences in case or formatting of the
                    // configured values do not matter.
                    return GetConfiguredListValues( configurationValues[CampusFieldType.ConfigurationKeys.Values] )
                        .FirstOrDefault( v => v.Value.AsGuid() == guid.Value )
                        ?.Text ?? string.Empty;
                }
                else
                {
                    // Falls back to the campuses stored on the device; an unknown GUID shows as
                    // blank.
                    return LocalCampusService.Get( guid.Value )?.Name ?? string.Empty;
                }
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

        public static class ConfigurationKeys
        {
            public const string Values = "values";
            /// <summary>
            /// Not read anywhere in this file.
            /// </summary>
            public const string IncludeInactive = "includeInactive";
        }
    }
}
