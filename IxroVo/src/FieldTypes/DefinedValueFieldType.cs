using System;
using System.Collections.Generic;
using System.Linq;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Field Type used to render a list of defined values as a drop down list
    /// </summary>
    [Guid( "59D5A94C-94A0-4630-B80A-BB25697D74C7" )]
    public class DefinedValueFieldType : FieldType
    {
        #region Configuration Keys

        /// <summary>
        /// Defines the list of configuration keys that can be set for this field type.
        /// </summary>
        public static class ConfigurationKeys
        {
            /// <summary>
            /// The values
            /// </summary>
            public const string Values = "values";

            /// <summary>
            /// The allow multiple
            /// </summary>
            public const string AllowMultiple = "allowmultiple";

            /// <summary>
            /// The diplay description
            /// </summary>
            public const string DisplayDescription = "displaydescription";

            /// <summary>
            /// The enhanced selection
            /// </summary>
            public const string EnhancedSelection = "enhancedselection";

            /// <summary>
            /// The allow adding new valid
            /// </summary>
            public const string AllowAddingNewValues = "AllowAddingNewValues";

            /// <summary>
            /// The repeat columns
            /// </summary>
            public const string RepeatColumns = "RepeatColumns";
        }

        #endregion

        #region Client Value

        /// <summary>
        /// Local data structure used to store the constructed value.
        /// </summary>
        private class ClientValue
        {
            /// <summary>
            /// Gets or sets the value.
            /// </summary>
            /// <value>
            /// The value.
            /// </value>
            public string Value { get; set; }
            /// <summary>
            /// Gets or sets the text.
            /// </summary>
            /// <value>
            /// The text.
            /// </value>
            public string Text { get; set; }
            /// <summary>
            /// Gets or sets the description.
            /// </summary>
            /// <value>
            /// The description.
            /// </value>
            public string Description { get; set; }
        }

        #endregion

        #region IFieldType Members


        /// <summary>
        /// Gets the edit control.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // Multiple selection is off unless the "allowmultiple" setting parses as true, so a
            // missing key gives a single-choice picker.
            var allowMultiple = configurationValues.GetValueOrDefault( ConfigurationKeys.AllowMultiple, "false" ).AsBoolean();

            if ( allowMultiple )
            {
                // A multi picker gets no blank entry, because deselecting every item already
                // stands for "no value".
                var editControl = new MultiPicker();
                foreach ( var value in GetConfiguredValues( configurationValues ) )
                {
                    editControl.Items.Add( new PickerItem( value.Text, value.Value ) );
                }

                return editControl;
            }
            else
            {
                var editControl = new Picker();
                // The leading empty item lets the user clear a single selection; without it the
                // first real value could not be unselected.
                editControl.Items.Add( new PickerItem() );

                foreach ( var value in GetConfiguredValues( configurationValues ) )
                {
                    editControl.Items.Add( new PickerItem( value.Text, value.Value ) );
                }

                return editControl;
            }
        }
        /// <summary>
        /// Sets the edit control's value based on this field's persisted text value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            // The stored value is a JSON object whose Value holds one or more comma-joined keys;
            // unreadable or null input leaves nothing selected.
            var selectedValues = value?.FromJsonOrNull<ClientValue>()?.Value;

            if ( field is Picker picker )
            {
                picker.SelectedValue = selectedValues;
            }
            else if ( field is MultiPicker multiPicker )
            {
                // For multiple selection the comma-joined keys are split back into a list, e.g.
                // "a,b" gives ["a","b"].
                multiPicker.SelectedValues = selectedValues.SplitDelimitedValues( true );
            }
        }

        /// <summary>
        /// Returns the persisted text value from the field's value control
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // A missing "values" setting becomes an empty JSON array, so the filter below matches
            // nothing rather than failing.
            var valuesJson = configurationValues.GetValueOrDefault( ConfigurationKeys.Values, @"[]" );
            var values = valuesJson.FromJsonOrNull<List<ClientValue>>();

            var showInDescription = configurationValues.GetValueOrDefault( ConfigurationKeys.DisplayDescription, "false" ).AsBoolean();

            if ( values == null )
            {
                // If the configured values cannot be parsed, an empty ClientValue is still
                // returned as JSON so callers always get an object.
                return new ClientValue().ToJson();
            }

            List<string> guids = new List<string>();
            // A blank single selection adds no key, so the result has empty Value and Text.
            if ( field is Picker picker && picker.SelectedValue.IsNotNullOrWhiteSpace() )
            {
                guids.Add( picker.SelectedValue );
            }
            else if ( field is MultiPicker multiPicker )
            {
                guids.AddRange( multiPicker.SelectedValues );
            }

            // Only keys that still appear in the configured list are kept, and in the list's order
            // rather than the order picked; unknown keys are dropped.
            List<ClientValue> selectedValues = values.Where( v => guids.Contains( v.Value ) ).ToList();

            // Value, Text and Description are joined in the same order, so the Nth entry of each
            // belongs to the same item, e.g. Value "a,b" with Text "A,B".
            var value = new ClientValue
            {
                Value = selectedValues.Select( v => v.Value ).JoinStrings( "," ),
                Text = selectedValues.Select( v => v.Text ).JoinStrings( "," ),
                Description = showInDescription ? selectedValues.Select( v => v.Description ).JoinStrings( "," ) : string.Empty
            };

            return value.ToJson();
        }

        

        /// <inheritdoc/>
        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            // Filtering always uses a multi picker, even when editing allows a single value, so
            // several values can be matched at once.
            var editControl = new MultiPicker();
            foreach ( var value in GetConfiguredValues( configurationValues ) )
            {
                editControl.Items.Add( new PickerItem( value.Text, value.Value ) );
            }

            return editControl;
        }

        /// <summary>
        /// Returns the filter comparison and value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // The result is always two entries: the comparison code first, then the selected keys
            // joined, or empty when the control is not a multi picker.
            var values = new List<string>
            {
                ( ( int ) ComparisonType.Contains ).ToString(),
                !( field is MultiPicker multiPicker ) ? string.Empty : multiPicker.SelectedValuesAsDelimited
            };

            return values;
        }

        /// <summary>
        /// Sets the filter comparison value on the field's edit control 
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="values">The persisted text value</param>
        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            // Lists with fewer than two entries carry no value and are ignored, leaving the
            // current selection untouched.
            if ( values != null && values.Count >= 2 )
            {
                if ( field is MultiPicker multiPicker )
                {
                    multiPicker.SelectedValues = values[1].SplitDelimitedValues( true );
                }
            }
        }

        /// <summary>
        /// Formats the persisted value as displayable text/html.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        /// <returns></returns>
        public override string FormatValue( Dictionary<string, string> configurationValues, string value )
        {
            // The stored JSON object's comma-joined keys (or a bare key) are matched against the
            // configured keys, so an input that matches no configured key gives an empty string.
            var keys = ( value?.FromJsonOrNull<ClientValue>()?.Value ?? value ).SplitDelimitedValues( true );
            return GetConfiguredValues( configurationValues ).Where( i => keys.Contains( i.Value ) ).Select( i => i.Text ).JoinStrings( ", " );
        }

        /// <inheritdoc />
        public override void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, Action callback )
        {
            ( ( Microsoft.Maui.Controls.View ) field ).PropertyChanged += ( s, e ) =>
            {
                // Only changes to the selection property raise the callback; other property
                // changes on the control are ignored.
                if ( field is Picker && e.PropertyName == nameof( Picker.SelectedValue ) )
                {
                    callback();
                }
                else if ( field is MultiPicker && e.PropertyName == nameof( MultiPicker.SelectedValues ) )
                {
                    callback();
                }
            };
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the configured values on the given configuration values object.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        private IEnumerable<ListItemViewModel> GetConfiguredValues( Dictionary<string, string> configurationValues )
        {
            // A missing key gives null here, which ends the sequence with no items instead of
            // throwing.
            var valuesJson = configurationValues.GetValueOrNull( ConfigurationKeys.Values );
            var values = valuesJson?.FromJsonOrNull<List<ClientValue>>();

            var showInDescription = configurationValues.GetValueOrDefault( ConfigurationKeys.DisplayDescription, "false" ).AsBoolean();

            if ( values == null )
            {
                yield break;
            }

            foreach ( var value in values )
            {
                // When description display is on, the item shows the description in place of the
                // text, so a value with no description shows blank.
                yield return new ListItemViewModel
                {
                    Value = value.Value.ToString(),
                    Text = showInDescription ? value.Description : value.Text
                };
            }
        }

        #endregion
    }
}
