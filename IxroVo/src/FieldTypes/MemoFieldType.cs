using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Maui.Controls;

using Rock.Common.Mobile.ViewModel;
using IxroVo.Cms;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Field Type used to display a multi-line textbox
    /// </summary>
    [RockField( "Rock.Field.Types.MemoFieldType" )]
    [IxroVo.Utilities.Guid("C28C7BF3-A552-4D77-9408-DEDCF760CED0")]
    public class MemoFieldType : FieldType
    {
        #region Configuration Keys

        /// <summary>
        /// Defines the list of configuration keys that can be set for this field type.
        /// </summary>
        public static class ConfigurationKeys
        {
            /// <summary>
            /// The number of rows
            /// </summary>
            public const string NumberOfRows = "numberofrows";

            /// <summary>
            /// The allow HTML
            /// </summary>
            public const string AllowHtml = "allowhtml";

            /// <summary>
            /// The maximum characters
            /// </summary>
            public const string MaxCharacters = "maxcharacters";

            /// <summary>
            /// The show count down
            /// </summary>
            public const string ShowCountDown = "showcountdown";

            /// <summary>
            /// The use auto size
            /// </summary>
            public const string UseAutoSize = "useautosize";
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
            // A missing or non-numeric setting gives null, which leaves the editor's length
            // unlimited.
            var maxLength = configurationValues.GetValueOrNull( ConfigurationKeys.MaxCharacters ).AsIntegerOrNull();
            var maxRows = configurationValues.GetValueOrNull( ConfigurationKeys.NumberOfRows ).AsIntegerOrNull();

            // The height is worked out for a 16-unit font; three rows is the smallest height in
            // both sizing modes.
            var minHeight = TextEditor.CalculateEditorHeight( 16, 3 );
            // Six rows is the growth limit when no row count is set.
            var maxHeight = TextEditor.CalculateEditorHeight( 16, maxRows ?? 6 );

            var editor = new TextEditor();

            if ( maxLength != null )
            {
                editor.MaxLength = maxLength.Value;
            }

            // Only an explicit true turns on auto-size; otherwise the editor stays fixed at the
            // three-row height.
            if ( configurationValues.GetValueOrNull( ConfigurationKeys.UseAutoSize ).AsBooleanOrNull() == true )
            {
                editor.AutoSize = EditorAutoSizeOption.TextChanges;
                editor.AutoSizeMinimumHeight = minHeight;
                editor.AutoSizeMaximumHeight = maxHeight;
            }
            else
            {
                editor.HeightRequest = minHeight;
            }

            return editor;            
        }

        /// <summary>
        /// Calculates the minimum editor height.
        /// </summary>
        /// <param name="fontSize">Size of the font.</param>
        /// <param name="numberOfRows">The number of rows.</param>
        /// <returns></returns>
        public double CalculateMinimumEditorHeight( double fontSize, int numberOfRows )
        {
            // A fudge number because characters 'hang' beyond the font size, this is
            // just the average number when including characters like 'j'
            var baseLineFudge = fontSize * 1.13;

            // For now, just some basic padding to account for missing line glyphs.
            var padding = 20;

            // If there is more than one row, make sure we take in account all the lines
            // that are in-between the top and bottom lines.
            return padding + baseLineFudge * numberOfRows;
        }

        /// <summary>
        /// Returns the persisted text value from the field's value control
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // Returns null for any control other than a TextEditor.
            if ( field is TextEditor editor )
            {
                return editor.Text;
            }

            return null;
        }

        /// <summary>
        /// Sets the edit control's value based on this field's persisted text value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        public override void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is TextEditor editor )
            {
                editor.Text = value;
            }
        }

        /// <summary>
        /// Gets the filter value edit control. In this case a simple textbox will be returned.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            // Filtering uses a single-line box, which also makes the base text handling below
            // apply.
            return new Cms.TextBox();
        }

        /// <summary>
        /// Returns the filter comparison and value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public override List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // The filter value uses the base TextBox reading, because the filter control is a
            // Cms.TextBox, not the editor.
            var values = new List<string>
            {
                ( ( int ) ComparisonType.Contains ).ToString(),
                base.GetEditValue( field, configurationValues )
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
            // Fewer than two entries means no value, so the box is left as it is.
            if ( values != null && values.Count >= 2 )
            {
                base.SetEditValue( field, configurationValues, values[1] );
            }
        }

        #endregion
    }
}
