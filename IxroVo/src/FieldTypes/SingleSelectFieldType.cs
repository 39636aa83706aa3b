/*
 * Edits a single-select field with a Picker whose options come from the configured values,
 * preceded by an empty entry, and stores the chosen option's value as-is. Filtering switches to a
 * SwitchList so that several options can be chosen. Filter values form a two-item list: a Contains
 * comparison code and the switch list's selected value text. Display text is the label of the
 * option whose value matches exactly.
 */
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;
using Picker = IxroVo.Cms.Picker;

namespace IxroVo.FieldTypes
{
    [RockField( "Rock.Field.Types.SelectSingleFieldType" )]
    [Guid( "7525C4CB-EE6B-41D4-9B64-A08048D5A5C0" )]
    public class SingleSelectFieldType : FieldType
    {
        public static class ConfigurationKeys
        {
            public const string Values = "values";
            public const string FieldType = "fieldtype";
            public const string RepeatColumns = "repeatColumns"; 
        }

        public override IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            var picker = new Picker();

            // The blank first item gives the picker an entry that stands for no choice.
            picker.Items.Add( new PickerItem() );

            foreach ( var listItemBag in GetConfiguredListValues( configurationValues.GetValueOrNull( SingleSelectFieldType.ConfigurationKeys.Values.ToString() ) ) )
            {
                picker.Items.Add( new PickerItem( listItemBag.Text, listItemBag.Value ) );
            }

            return picker;
        }

        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is Picker picker )
            {
                // The string is passed to the picker unchanged, with no check here that it is one
                // of the options.
                picker.SelectedValue = value;
            }
        }

        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( field is Picker picker )
            {
                return picker.SelectedValue;
            }
            else
            {
                return null;
            }
        }

        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            var checkBoxList = new SwitchList();

            foreach ( var listItemBag in GetConfiguredListValues( configurationValues.GetValueOrNull( SingleSelectFieldType.ConfigurationKeys.Values.ToString() ) ) )
            {
                checkBoxList.Options.Add( new Parameter { Name = listItemBag.Text, Value = listItemBag.Value } );
            }

            return checkBoxList;
        }

        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // A field that is not a SwitchList still yields two items, both empty, so callers can
            // index both positions.
            if ( !( field is SwitchList checkBoxList ) )
            {
                return new List<string> { string.Empty, string.Empty };
            }

            return new List<string>
            {
                IxroVo.Utilities.ComparisonType.Contains.ConvertToInt().ToString(),
                checkBoxList.SelectedValueText
            };
        }

        public override void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
            if ( field is SwitchList checkBoxList )
            {
                if ( values != null && values.Count >= 2 )
                {
                    // Only index 1 is used, and the comparison code at index 0 is not applied.
                    // Lists shorter than two leave the selection unchanged.
                    checkBoxList.SelectedValues = values[1].SplitDelimitedValues( true );
                }
            }
        }

        public override string FormatValue( Dictionary<string, string> configurationValues, string value )
        {
            // Matching uses exact, case-sensitive string equality, and with duplicate values the
            // first configured option wins.
            var matchingListItem = GetConfiguredListValues( configurationValues.GetValueOrNull( SingleSelectFieldType.ConfigurationKeys.Values.ToString() ) )
                .FirstOrDefault( i => i.Value == value );

            // An unknown value and an option with null text both give an empty string.
            if ( matchingListItem?.Text == null )
            {
                return string.Empty;
            }
            else
            {
                return matchingListItem.Text;
            }
        }

        public override void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, Action callback )
        {
            ( ( View ) field ).PropertyChanged += ( s, e ) =>
            {
                // The field must be a View or the cast throws. The callback fires only for a
                // property named SelectedValue.
                if ( e.PropertyName == nameof( Picker.SelectedValue ) )
                {
                    callback.Invoke();
                }
            };
        }
    }
}
