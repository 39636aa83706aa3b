using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime;

using Rock.Common.Mobile.ViewModel;
using IxroVo.UI;
using IxroVo.Utilities;

namespace IxroVo.FieldTypes
{
    /// <summary>
    /// Defines a field type that provides UI and logic for Rock Field Types
    /// </summary>
    public abstract class FieldType
    {
        #region Rock FieldType Lookup

        /// <summary>
        /// The lazy loading Rock field lookup table. This is used to automatically
        /// map the FieldTypeRockClass names to the corresponding Mobile FieldType class.
        /// </summary>
        private static readonly Lazy<Dictionary<string, FieldType>> _rockLookupTable = new Lazy<Dictionary<string, FieldType>>( () =>
        {
            // Built once on first use; later lookups reuse these same instances, so every field
            // type instance is shared by all callers.
            var lookupTable = new Dictionary<string, FieldType>();

            // Every public non-abstract subclass in this assembly is registered, so each needs a
            // public parameterless constructor or the first lookup fails.
            foreach ( var type in typeof( FieldType ).Assembly.ExportedTypes
                .Where( t => !t.IsAbstract && typeof( FieldType ).IsAssignableFrom( t ) ) )
            {
                var instance = ( FieldType ) Activator.CreateInstance( type );

                var rockFieldAttribute = type.GetCustomAttribute<RockFieldAttribute>();
                if ( rockFieldAttribute != null )
                {
                    // Both the server class name and the Guid string point to the same instance; a
                    // later type with the same key replaces the earlier one instead of throwing.
                    lookupTable.AddOrReplace( rockFieldAttribute.RockFieldType, instance );
                }

                var mobileFieldAttribute = type.GetCustomAttribute<GuidAttribute>();
                if ( mobileFieldAttribute != null )
                {
                    // Keys use Guid.ToString(), which is lowercase with hyphens, so lookups must
                    // go through the same conversion.
                    lookupTable.AddOrReplace( mobileFieldAttribute.Guid.ToString(), instance );
                }
            }

            return lookupTable;
        } );

        /// <summary>
        /// Gets a mobile FieldType subclass that corresponds to the given
        /// Rock FieldType.
        /// </summary>
        /// <param name="rockFieldType">The rock field type.</param>
        /// <returns></returns>
        public static FieldType GetMobileFieldTypeForRockFieldType( string rockFieldType )
        {
            // Unknown names return null instead of throwing, so callers must check for null.
            if ( !_rockLookupTable.Value.ContainsKey( rockFieldType ) )
            {
                return null;
            }

            return _rockLookupTable.Value[rockFieldType];
        }

        /// <summary>
        /// Gets the field type.
        /// </summary>
        /// <param name="fieldTypeGuid">The field type GUID.</param>
        /// <returns></returns>
        public static FieldType GetFieldType( Guid fieldTypeGuid )
        {
            if ( !_rockLookupTable.Value.ContainsKey( fieldTypeGuid.ToString() ) )
            {
                return null;
            }

            return _rockLookupTable.Value[fieldTypeGuid.ToString()];
        }

        /// <summary>
        /// Gets the name of the field type.
        /// </summary>
        /// <param name="fieldTypeGuid">The field type GUID.</param>
        /// <returns>The full name of the field type class.</returns>
        public static string GetFieldTypeName( Guid fieldTypeGuid )
        {
            // Returns null when the Guid has no registered type.
            return _rockLookupTable.Value.GetValueOrNull( fieldTypeGuid.ToString() )?.GetType().FullName;
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Gets the ListItemViewModel objects from the set of configurable values
        /// which can be either a json encoded object or a comma delimited list.
        /// </summary>
        /// <param name="listSource"></param>
        /// <returns></returns>
        public static IEnumerable<ListItemViewModel> GetConfiguredListValues( string listSource )
        {
            // Null, empty or blank input gives an empty sequence, never null.
            if ( string.IsNullOrWhiteSpace( listSource ) )
            {
                return new ListItemViewModel[0];
            }

            // JSON is tried first; only when that fails is the input read as a comma list.
            List<ListItemViewModel> listItems = listSource.FromJsonOrNull<List<ListItemViewModel>>();

            if ( listItems == null )
            {
                listItems = new List<ListItemViewModel>();
                var lookupPairs = listSource.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                foreach ( var pair in lookupPairs )
                {
                    // Each entry is "key^text"; with no caret the key is also the text, e.g.
                    // "1^One,2" gives (1,"One") and (2,"2").
                    var keyValue = pair.Split( new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries );
                    // An entry made only of carets splits to nothing and is skipped.
                    if ( keyValue.Length > 0 )
                    {
                        var key = keyValue[0].Trim();
                        var value = keyValue.Length > 1 ? keyValue[1].Trim() : key;
                        listItems.Add( new ListItemViewModel
                        {
                            Value = key,
                            Text = value
                        } );
                    }
                }
            }

            return listItems;
        }

        #endregion

        #region IFieldType Members

        /// <summary>
        /// Gets the field's edit control.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public virtual IRockField GetEditView( Dictionary<string, string> configurationValues )
        {
            // Subclasses that keep these defaults must supply a Cms.TextBox, because the get, set
            // and notify methods below expect one.
            return new Cms.TextBox();
        }

        /// <summary>
        /// Returns the persisted text value from the field's value control
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public virtual string GetEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            if ( !( field is Cms.TextBox textBox ) )
            {
                // Any other control yields null rather than an empty string.
                return null;
            }

            return textBox.Text;
        }

        /// <summary>
        /// Sets the edit control's value based on this field's persisted text value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        public virtual void SetEditValue( IRockField field, Dictionary<string, string> configurationValues, string value )
        {
            if ( field is Cms.TextBox textBox )
            {
                textBox.Text = value;
            }
        }

        /// <summary>
        /// Gets the field's filter control. 
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public virtual IRockField GetFilterView( Dictionary<string, string> configurationValues )
        {
            // Null means the field type offers no filter control.
            return null;
        }

        /// <summary>
        /// Returns the filter comparison and value
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <returns></returns>
        public virtual List<string> GetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues )
        {
            // The first entry is the comparison code, the second the value; overrides must keep
            // this two-entry shape.
            var values = new List<string>
            {
                ( ( int ) ComparisonType.Contains ).ToString(),
                string.Empty
            };
            return values;
        }

        /// <summary>
        /// Sets the filter comparison value on the field's edit control 
        /// </summary>
        /// <param name="field">The current UI Control for the field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="values">The persisted text value</param>
        public virtual void SetFilterEditValue( IRockField field, Dictionary<string, string> configurationValues, List<string> values )
        {
        }

        /// <summary>
        /// Formats the persisted value as displayable text/html.
        /// </summary>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="value">The persisted text value</param>
        /// <returns></returns>
        public virtual string FormatValue( Dictionary<string, string> configurationValues, string value )
        {
            return value;
        }

        /// <summary>
        /// Registers a participant in receiving value changes from this edit control.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="configurationValues">The configuration values.</param>
        /// <param name="callback">The callback.</param>
        public virtual void NotifyValueChanged( IRockField field, Dictionary<string, string> configurationValues, Action callback )
        {
            ( ( Cms.TextBox ) field ).PropertyChanged += ( s, e ) =>
            {
                if ( e.PropertyName == nameof( Cms.TextBox.Text ) )
                {
                    callback();
                }
            };
        }

        #endregion
    }
}
