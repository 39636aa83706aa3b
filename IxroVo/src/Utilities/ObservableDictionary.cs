using System.Collections.Specialized;

namespace IxroVo.Utilities
{
    /// <summary>
    /// A dictionary that tells listeners when entries are added, replaced or removed.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys.</typeparam>
    /// <typeparam name="TValue">The type of the values.</typeparam>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// Occurs when the entries have changed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Gets or sets the value of a key.
        /// </summary>
        /// <param name="key">The key.</param>
        public new TValue this[TKey key]
        {
            get => base[key];
            set
            {
                base[key] = value;
                CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
            }
        }

        /// <summary>
        /// Adds an entry.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public new void Add( TKey key, TValue value )
        {
            base.Add( key, value );
            CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>( key, value ) ) );
        }

        /// <summary>
        /// Removes an entry.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns><c>true</c> if the entry was found and removed.</returns>
        public new bool Remove( TKey key )
        {
            if ( !TryGetValue( key, out var value ) || !base.Remove( key ) )
            {
                return false;
            }

            CollectionChanged?.Invoke( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>( key, value ) ) );
            return true;
        }
    }
}
