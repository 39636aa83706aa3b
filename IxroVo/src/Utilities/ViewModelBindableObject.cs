using Microsoft.Maui.Controls;

using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Property values are stored in a dictionary keyed by the calling property's name, instead of
    /// in BindableProperty fields.
    /// </summary>
    public class ViewModelBindableObject : BindableObject
    {
        /// <summary>
        /// The per-instance values of our properties.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _propertyValues = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// Gets the named value of a property. This should be called from within
        /// the properties getter with the caller name used as the name.
        /// </summary>
        /// <typeparam name="T">The data type of the property which determines the default value.</typeparam>
        /// <param name="propertyName">The name of the property as it appears in the binding system.</param>
        /// <returns>The property's value.</returns>
        protected T GetValue<T>( [CallerMemberName] string propertyName = null )
        {
            if ( _propertyValues.TryGetValue( propertyName, out var value ) )
            {
                // The cast throws InvalidCastException if a value of another type was stored under
                // the same name.
                return ( T ) value;
            }
            else
            {
                return default( T );
            }
        }

        protected void SetValue( object value, [CallerMemberName] string propertyName = null )
        {
            // == on object compares references. A boxed value type, or a separately built but
            // equal string, therefore always counts as a change.
            if ( _propertyValues.TryGetValue( propertyName, out var oldValue ) && oldValue == value )
            {
                return;
            }

            // PropertyChanging fires before the stored value is replaced, and PropertyChanged
            // fires after.
            OnPropertyChanging( propertyName );

            _propertyValues.AddOrUpdate( propertyName, value, ( key, oldValue ) => value );

            OnPropertyChanged( propertyName );
        }
    }
}
