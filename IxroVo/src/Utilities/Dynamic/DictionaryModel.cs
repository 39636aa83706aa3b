using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;

namespace IxroVo.Utilities.Dynamic
{
    /// <summary>
    /// Provides a dynamic object utilizing a dictionary of key/value pairs.
    /// </summary>
    public class DictionaryModel : DynamicObject, IDictionary<string, object>, ICollection<KeyValuePair<string, object>>, INotifyCollectionChanged, INotifyPropertyChanged, IReflectableType
    {
        // A concurrent dictionary that will act as a cache of sorts for the currently
        // defined properties on this object. This is used so we don't have to repeatedly
        // use reflection to get the PropertyInfo when nothing is changing anyway.
        private readonly ConcurrentDictionary<string, PropertyInfo> _infos = new ConcurrentDictionary<string, PropertyInfo>();

        // The actual dictionary we are going to use for our dynamic properties.
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryModel"/> class.
        /// </summary>
        public DictionaryModel() : this( new Dictionary<string, object>() )
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DictionaryModel"/> class.
        /// </summary>
        /// <param name="properties">The properties to use in this dynamic model object.</param>
        public DictionaryModel( IDictionary<string, object> properties )
        {
            // Entries go through Add so nested dictionaries are wrapped. The events exist already
            // but only the empty default handlers run.
            foreach ( var kvp in properties )
            {
                Add( kvp.Key, kvp.Value );
            }
        }

        /// <summary>
        /// Gets the type of the property we should be set to use. This is mainly
        /// used so one and two way binding keys off the correct data type.
        /// </summary>
        /// <param name="key">The key of the item.</param>
        /// <returns>The type of the stored value, or object if there is none.</returns>
        private Type GetPropertyType( string key )
        {
            // A missing key or null value gives object. Because GetTypeInfo caches the result, a
            // key holding 5 at first lookup stays typed Int32 for that cache.
            if ( !_properties.ContainsKey( key ) || _properties[key] == null )
            {
                return typeof( object );
            }

            return _properties[key].GetType();
        }

        /// <summary>
        /// Gets the value of the property with the given key from the underlying dictionary.
        /// </summary>
        /// <param name="properties">The dictionary to read from.</param>
        /// <param name="key">The key of the value.</param>
        /// <returns>The value, or null if the key was not found.</returns>
        private object GetDynamicValue( IDictionary<string, object> properties, string key )
        {
            // A missing key yields null rather than throwing.
            properties.TryGetValue( key, out var value );

            return value;
        }

        /// <summary>
        /// Sets the value of the property with the given key from the underlying dictionary.
        /// </summary>
        /// <param name="properties">The dictionary to write to.</param>
        /// <param name="key">The key of the value.</param>
        /// <param name="value">The value to be set.</param>
        private void SetDynamicValue( IDictionary<string, object> properties, string key, object value )
        {
            properties[key] = value;
        }

        /// <summary>
        /// Adds an object to our dictionary. This will also handle the notification
        /// for changes to this dictionary so the user can be notified.
        /// </summary>
        private void AddWithNotification( string key, object value )
        {
            // See if we need to wrap this item in our own dictionary.
            value = WrapNestedDictionary( key, value );

            // Wrapping happens first so the stored and reported value is the wrapper. A duplicate
            // key throws here, before any event is raised.
            _properties.Add( key, value );

            var n = new KeyValuePair<string, object>( key, value );

            // Count, Keys and Values change on every add, so all three are raised along with the
            // key itself.
            CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, n ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Count" ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Keys" ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Values" ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( key ) );
        }

        /// <summary>
        /// Removes an object from our dictionary. This will also handle the
        /// notification for changes to this dictionary so the user can be notified.
        /// </summary>
        /// <param name="key">The key of the item to remove.</param>
        /// <returns>true if the item was removed.</returns>
        private bool RemoveWithNotification( string key )
        {
            // The old value is read first so the Remove event can carry it. A missing key raises
            // nothing and returns false.
            if ( _properties.TryGetValue( key, out var existingItem ) && _properties.Remove( key ) )
            {
                var old = new KeyValuePair<string, object>( key, existingItem );

                CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, old ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Count" ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Keys" ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Values" ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( key ) );

                return true;
            }

            return false;
        }

        /// <summary>
        /// Updates a value that already exists. This will also handle the notification
        /// for changes to this dictionary so the user can be notified.
        /// </summary>
        private void UpdateWithNotification( string key, object value )
        {
            // Replacing a value leaves Count and Keys unchanged, so only Values and the key are
            // raised. An unknown key is treated as an add.
            if ( _properties.TryGetValue( key, out var oldValue ) )
            {
                // See if we need to wrap this item in our own dictionary.
                value = WrapNestedDictionary( key, value );

                _properties[key] = value;

                var n = new KeyValuePair<string, object>( key, value );
                var o = new KeyValuePair<string, object>( key, oldValue );

                CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, n, o ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Values" ) );
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( key ) );
            }
            else
            {
                AddWithNotification( key, value );
            }
        }

        /// <summary>
        /// Wraps nested dictionaries so that nesting properties works.
        /// </summary>
        /// <param name="key">The key that this dictionary will be accessible at.</param>
        /// <param name="value">The value that is potentially a dictionary.</param>
        /// <returns>The same value passed in or a wrapped dictionary.</returns>
        private object WrapNestedDictionary( string key, object value )
        {
            // See if we need to wrap this item in our own dictionary.
            if ( value is IDictionary<string, object> d )
            {
                // The entries are copied into a new model, so later changes to the original
                // dictionary are not seen. A DictionaryModel passed in is copied too.
                var m = new DictionaryModel( d );

                // Any change inside the nested model raises a change for this key, so binding
                // paths through it refresh.
                m.CollectionChanged += ( sender, args ) =>
                {
                    PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( key ) );
                };

                return m;
            }

            return value;
        }

        #region Base Model Property Management

        /// <summary>
        /// Gets the base value of the property using the underlying dictionary.
        /// </summary>
        /// <param name="key">The key for the value to be retrieved.</param>
        /// <returns>The stored value.</returns>
        protected object GetBaseValue( string key )
        {
            // Throws for a missing key. Bypasses override properties.
            return _properties[key];
        }

        /// <summary>
        /// Sets the base value of the property using the underlying dictionary.
        /// </summary>
        /// <param name="key">The key for the value to be set.</param>
        /// <param name="value">The value.</param>
        protected void SetBaseValue( string key, object value )
        {
            // Bypasses wrapping and raises no notifications.
            _properties[key] = value;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Provides the implementation for operations that get member values.
        /// This will handle first checking our model properties before providing
        /// the value. TryGetMember will be used by reflection for all member
        /// access even if TryGetIndex is provided. This is because reflection
        /// doesn't know if the model is a dictionary or not.
        /// </summary>
        /// <param name="binder">The object that calls the function that is being bound.</param>
        /// <param name="result">The value
        /// for the specified property.</param>
        /// <returns>true if the operation is successful, otherwise false. If this method returns false, the run-time binder of the language determines the behavior. (In most cases, a run-time exception is thrown.)</returns>
        public override bool TryGetMember( GetMemberBinder binder, out object result )
        {
            // Reads only the dictionary. A missing key returns false and leaves the outcome to the
            // runtime binder.
            return _properties.TryGetValue( binder.Name, out result );
        }

        /// <summary>
        /// Provides the implementation for operations that set member values.
        /// This will handle first checking our model properties before providing
        /// the value. TrySetMember will be used by reflection for all member
        /// access even if TryGetIndex is provided. This is because reflection
        /// doesn't know if the model is a dictionary or not.
        /// </summary>
        /// <param name="binder">The object that calls the function that is being bound.</param>
        /// <param name="value">The value to set to the member.</param>
        /// <returns>true if the operation is successful, otherwise false. If this method returns false, the run-time binder of the language determines the behavior. (In most cases, a run-time exception is thrown.)</returns>
        public override bool TrySetMember( SetMemberBinder binder, object value )
        {
            // Goes through the indexer so override properties and notifications apply. Always
            // reports success.
            this[binder.Name] = value;

            return true;
        }

        #endregion

        #region Dynamic Type Implementation

        /// <summary>
        /// Gets the type information for this object. This is required so we can
        /// provide the accessors for the properties so the compiled bindings will work.
        /// </summary>
        /// <returns>The parameter <see cref="TypeInfo"/> object.</returns>
        public TypeInfo GetTypeInfo()
        {
            return new DynamicTypeInfo( name =>
            {
                return _infos.GetOrAdd( name, key =>
                {
                    // Check if we have any override properties defined.
                    var type = GetType().GetProperty( key );

                    // Properties declared on a subclass take precedence over dictionary keys.
                    if ( type != null && type.DeclaringType.IsSubclassOf( typeof( DictionaryModel ) ) )
                    {
                        return type;
                    }

                    // Any name resolves, even one not yet in the dictionary, and is both readable
                    // and writable. Reads go through TryGetValue and writes through the indexer,
                    // so a binding write raises notifications.
                    return new DynamicPropertyInfo( typeof( DictionaryModel ), key, GetPropertyType( key ), ( obj ) =>
                    {
                        return GetDynamicValue( ( DictionaryModel ) obj, key );
                    }, delegate ( object obj, object value )
                    {
                        SetDynamicValue( ( DictionaryModel ) obj, key, value );
                    } );
                } );
            } );
        }

        #endregion Dynamic Type Implementation

        #region IDictionary<string, object> Implementation

        /// <inheritdoc/>
        public void Add( string key, object value )
        {
            AddWithNotification( key, value );
        }

        /// <inheritdoc/>
        public bool ContainsKey( string key )
        {
            return _properties.ContainsKey( key );
        }

        /// <inheritdoc/>
        public ICollection<string> Keys => _properties.Keys;

        /// <inheritdoc/>
        public bool Remove( string key )
        {
            return RemoveWithNotification( key );
        }

        /// <inheritdoc/>
        public bool TryGetValue( string key, out object value )
        {
            // Check if we have any override properties defined.
            var type = GetType().GetProperty( key );

            // Override properties are checked before the dictionary and always report found.
            if ( type != null && type.DeclaringType.IsSubclassOf( typeof( DictionaryModel ) ) )
            {
                value = type.GetValue( this );
                return true;
            }

            return _properties.TryGetValue( key, out value );
        }

        /// <inheritdoc/>
        public ICollection<object> Values => _properties.Values;

        /// <inheritdoc/>
        public object this[string key]
        {
            get
            {
                // Check if we have any override properties defined.
                var type = GetType().GetProperty( key );

                if ( type != null && type.DeclaringType.IsSubclassOf( typeof( DictionaryModel ) ) )
                {
                    return type.GetValue( this );
                }

                // Throws KeyNotFoundException for a missing key.
                return _properties[key];
            }
            set
            {
                // Check if we have any override properties defined.
                var type = GetType().GetProperty( key );

                if ( type != null && type.DeclaringType.IsSubclassOf( typeof( DictionaryModel ) ) )
                {
                    // Writing an override property changes no dictionary entry and raises nothing
                    // from here.
                    type.SetValue( this, value );
                    return;
                }

                UpdateWithNotification( key, value );
            }
        }

        #endregion IDictionary<string, object> Implementation

        #region ICollection<KeyValuePair<string, object>> Implementation

        void ICollection<KeyValuePair<string, object>>.Add( KeyValuePair<string, object> item )
        {
            AddWithNotification( item.Key, item.Value );
        }

        void ICollection<KeyValuePair<string, object>>.Clear()
        {
            // Only a Reset and the collection-level names are raised; no per-key PropertyChanged
            // is sent.
            _properties.Clear();

            CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Count" ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Keys" ) );
            PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "Values" ) );
        }

        bool ICollection<KeyValuePair<string, object>>.Contains( KeyValuePair<string, object> item )
        {
            // Compares key and value with default equality. A nested dictionary stored as a
            // wrapper will not match the dictionary originally passed in.
            return ( ( ICollection<KeyValuePair<string, object>> ) _properties ).Contains( item );
        }

        void ICollection<KeyValuePair<string, object>>.CopyTo( KeyValuePair<string, object>[] array, int arrayIndex )
        {
            ( ( ICollection<KeyValuePair<string, object>> ) _properties ).CopyTo( array, arrayIndex );
        }

        int ICollection<KeyValuePair<string, object>>.Count => _properties.Count;

        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => ( ( ICollection<KeyValuePair<string, object>> ) _properties ).IsReadOnly;

        bool ICollection<KeyValuePair<string, object>>.Remove( KeyValuePair<string, object> item )
        {
            // Removes by key only; the value in the pair is not compared.
            return RemoveWithNotification( item.Key );
        }

        IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
        {
            // Enumeration yields stored values, so nested dictionaries appear as their wrappers.
            return _properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        #endregion ICollection<KeyValuePair<string, object>> Implementation

        #region INotifyCollectionChanged Implementation

        /// <inheritdoc/>
        public event NotifyCollectionChangedEventHandler CollectionChanged = delegate { };

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        #endregion INotifyCollectionChanged Implementation
    }
}
