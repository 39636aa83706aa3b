/*
 * Maps a multi-select field to one of two editors: a MultiPicker when enhanced selection is
 * configured, and a SwitchList otherwise. It converts between the editor's selection and a stored
 * comma-separated string of option values. Options come from the configured values entry, read
 * through the base class's list parser. The filter view reuses the edit view, and filter values
 * are a two-item list holding a Contains comparison code followed by the same comma-separated
 * string. Display text maps stored values back to option labels.
 */
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.SelectMultiFieldType" )]
    [Guid( "BD0D9B57-2A41-4490-89FF-F01DAB7D4904" )]
    public class MultiSelectFieldType : FieldType
    {
        public static class ConfigurationKeys
        {
            public const string Values = "values";
            public const string EnhancedSelection = "enhancedselection";
            public const string RepeatColumns = "repeatColumns";
        }

        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // The key defaults to "false" when absent, so the SwitchList is the default editor.
            if ( configurationValues.GetValueOrDefault( MultiSelectFieldType.ConfigurationKeys.EnhancedSelection.ToString(), "false" ).AsBoolean() )
            {
                var picker = new MultiPicker();

                foreach ( var listItemBag in GetConfiguredListValues( configurationValues.GetValueOrNull( MultiSelectFieldType.ConfigurationKeys.Values.ToString() ) ) )
                {
                    picker.Items.Add( new PickerItem( listItemBag.Text, listItemBag.Value ) );
                }

                return picker;
            }
            else
            {
                var checkBoxList = new SwitchList();
                foreach ( var listItemBag in GetConfiguredListValues( configurationValues.GetValueOrNull( MultiSelectFieldType.ConfigurationKeys.Values.ToString() ) ) )
                {
                    checkBoxList.Options.Add( new Parameter { Value = listItemBag.Value, Name = listItemBag.Text } );
                }

                return checkBoxList;
            }
        }

        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is MultiPicker picker )
            {
                if ( value != null )
                {
                    // Empty entries are dropped, so "a,,b" becomes ["a","b"]. A null value leaves
                    // the current selection unchanged rather than clearing it.
                    picker.SelectedValues = value.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ).ToList();
                }
            }
            else if ( field is SwitchList checkBoxList )
            {
                if ( value != null )
                {
                    checkBoxList.SelectedValues = value.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ).ToList();
                }
            }
        }

        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is MultiPicker multiPicker )
            {
                // Values are joined with a bare comma and no spaces, which is the form
                // SetEditValue splits back apart.
                return string.Join( ",", multiPicker.SelectedValues );
            }
            else if ( field is SwitchList checkBoxList )
            {
                return string.Join( ",", checkBoxList.SelectedValues );
            }
            else
            {
                return null;
            }
        }

        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            return this.GetEditView( configurationValues );
        }

        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // Index 0 is the comparison code and index 1 the value. SetFilterEditValue relies on
            // this order.
            return new List<string>
            {
                IxroVo.Utilities.ComparisonType.Contains.ConvertToInt().ToString(),
                GetEditValue( field, configurationValues )
            };
        }

        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            // Lists with fewer than two entries are ignored, and the comparison at index 0 is
            // never applied to the editor.
            if ( values != null && values.Count >= 2 )
            {
                this.SetEditValue( field, configurationValues, values[1] );
            }
        }

        public override string FormatValue( Dictionary<string, string> configurationValues, string value )
        {
            var listValues = GetConfiguredListValues( configurationValues.GetValueOrNull( MultiSelectFieldType.ConfigurationKeys.Values.ToString() ) );

            // A null value gives an empty string. Unknown values are dropped silently, and the output
            // follows the configured option order rather than the order of the stored value.
            if ( value == null )
            {
                return string.Empty;
            }

            // Here the value is split without trimming or dropping empties. "a, b" therefore holds
            // " b", which matches no option value unless one has a leading space.
            var values = value.Split( ',' );

            // With options A→"Red" and B→"Blue", the value "B,A,Z" gives "Red, Blue".
            return string.Join( ", ", listValues.Where( v => values.Contains( v.Value ) ).Select( v => v.Text ) );
        }

        public override void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, Action callback )
        {
            if ( field is MultiPicker picker )
            {
                // Each call attaches a new handler, so calling this twice for the same field runs
                // the callback twice per change. Only SelectedValues changes trigger it.
                picker.PropertyChanged += ( s, e ) =>
                {
                    if ( e.PropertyName == nameof( MultiPicker.SelectedValues ) )
                    {
                        callback.Invoke();
                    }
                };

                return;
            }

            // Editors of any other type get no handler.
            if ( field is SwitchList checkBoxList )
            {
                checkBoxList.PropertyChanged += ( s, e ) =>
                {
                    if ( e.PropertyName == nameof( SwitchList.SelectedValues ) )
                    {
                        callback.Invoke();
                    }
                };
            }
        }
    }
}
