using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace IxroVo.Cache
{
    /// <summary>
    /// A simple key-value memory cache that keeps items in memory,
    /// but with a reduced lifetime for strong references. Weak references
    /// will continue to live as long as the .NET framework considers them alive
    /// in memory.
    /// </summary>
    /// <seealso cref="ICache" />
    public class MemoryCache : ICache, IDisposable
    {
        /// <summary>
        /// Keyed by the same keys as _strongReferences; the weak entry decides whether a lookup
        /// hits, while the strong entry only keeps the object reachable for a short time.
        /// </summary>
        private readonly ConcurrentDictionary<string, WeakMemoryReference> _weakReferences;

        private readonly ConcurrentDictionary<string, StrongMemoryReference> _strongReferences;

        private readonly TimeSpan _strongLifetime;

        private readonly TimeSpan _weakLifetime;

        private Timer _expireTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryCache" /> class.
        /// </summary>
        public MemoryCache() : this( TimeSpan.FromMinutes( 1 ) )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryCache" /> class.
        /// </summary>
        /// <param name="lifetime">The lifetime.</param>
        public MemoryCache( TimeSpan lifetime ) : this( lifetime, TimeSpan.FromHours( 1 ) )
        {
        }

        /// <summary>
        /// strongLifetime bounds how long the cache itself keeps a value reachable; weakLifetime is
        /// the fallback expiry when a call passes no duration.
        /// </summary>
        public MemoryCache( TimeSpan strongLifetime, TimeSpan weakLifetime )
        {
            _weakLifetime = weakLifetime;
            _strongLifetime = strongLifetime;
            _weakReferences = new ConcurrentDictionary<string, WeakMemoryReference>();
            _strongReferences = new ConcurrentDictionary<string, StrongMemoryReference>();

            // Sweeps expired entries every 30 seconds starting 30 seconds after construction, so
            // expired items may linger up to that long between lookups.
            _expireTimer = new Timer( ExpireCache, null, 30000, 30000 );
        }

        /// <summary>
        /// Adds the or update the specified value to the cache using the default duration.
        /// </summary>
        /// <typeparam name="T">The type of object to be cached</typeparam>
        /// <param name="key">The unique key that represents this cached item</param>
        /// <param name="duration">The duration to cache the object before it expires</param>
        /// <param name="value"></param>
        /// <returns>
        /// The value that was added or updated.
        /// </returns>
        public T AddOrUpdate<T>( string key, TimeSpan? duration, T value )
        {
            // Each write replaces the strong entry, restarting its lifetime; the supplied duration
            // affects only the weak entry.
            var strongRef = _strongReferences.AddOrUpdate( key,
                k => new StrongMemoryReference( value, _strongLifetime ),
                ( k, oldValue ) => new StrongMemoryReference( value, _strongLifetime ) );

            _weakReferences.AddOrUpdate( key,
                k => new WeakMemoryReference( value, duration ?? _weakLifetime ),
                ( k, oldValue ) => new WeakMemoryReference( value, duration ?? _weakLifetime ) );

            // Returns the value just stored; the cast back to T cannot fail because the value came
            // in as T.
            return ( T ) strongRef.Value;
        }

        /// <summary>
        /// Tries to get the item with the specified key from the cache.
        /// </summary>
        /// <typeparam name="T">The expected type that the cached object should be</typeparam>
        /// <param name="key">The unique key that represents the object to retrieve from the cache</param>
        /// <param name="duration">The duration to consider the object valid.</param>
        /// <param name="value">The value is set to the object that was retrieved from the cache. This will be <c>null</c> if the object did not exist.</param>
        /// <returns>
        /// <c>true</c> if the object was retrieved from the cache; otherwise <c>false</c>
        /// </returns>
        public bool TryGet<T>( string key, TimeSpan? duration, out T value )
        {
            if ( _weakReferences.TryGetValue( key, out var weakRef ) )
            {
                // Target is read into a local before the IsAlive check so the object cannot be
                // collected between the check and the return.
                var obj = weakRef.Value.Target;
                var now = DateTime.Now;

                // A hit needs the object still alive, the weak entry not expired, and, when a
                // duration is given, the entry created within that duration; e.g. created 5
                // minutes ago with a 2 minute duration is a miss.
                if ( weakRef.Value.IsAlive && weakRef.ExpiresDateTime > now && ( !duration.HasValue || ( weakRef.CreatedDateTime.Add( duration.Value ) > now ) ) )
                {
                    // Throws InvalidCastException if the key was stored with an incompatible type.
                    value = ( T ) obj;
                    return true;
                }

                // Any failed check removes both entries so the next write starts fresh.
                _strongReferences.TryRemove( key, out _ );
                _weakReferences.TryRemove( key, out _ );
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Gets the item from cache or provides a way to load the item if it does not exist in cache.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="valueFactory">A factory that will be used to load an un-cached value.</param>
        /// <returns>An instance of T</returns>
        public T GetOrAdd<T>( string key, TimeSpan? duration, Func<T> valueFactory )
        {
            if ( TryGet<T>( key, duration, out var value ) )
            {
                return value;
            }

            // Not atomic: concurrent callers on a missing key can each run the factory, and the
            // last write wins.
            return AddOrUpdate( key, duration, valueFactory() );
        }

        /// <summary>
        /// Gets the item from cache or provides a way to load the item if it does not exist in cache.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="valueFactory">A factory that will be used to load an un-cached value.</param>
        /// <returns>An instance of T</returns>
        public async Task<T> GetOrAddAsync<T>( string key, TimeSpan? duration, Func<Task<T>> valueFactory )
        {
            if ( TryGet<T>( key, duration, out var value ) )
            {
                return value;
            }

            return AddOrUpdate( key, duration, await valueFactory() );
        }

        /// <summary>
        /// Removes all items from this cache storage.
        /// </summary>
        public void Empty()
        {
            _strongReferences.Clear();
            _weakReferences.Clear();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only stops the sweep timer; cached entries stay in memory until cleared or
            // collected.
            if ( _expireTimer != null )
            {
                _expireTimer.Dispose();
                _expireTimer = null;
            }
        }

        /// <summary>
        /// Toss out items that need to expire from the cache.
        /// </summary>
        /// <param name="timerState">State of the timer.</param>
        private void ExpireCache( object timerState )
        {
            // Weak entries are checked first while the strong entries, which may still be keeping
            // their objects alive, remain in place.
            ExpireWeakReferences();
            ExpireStrongReferences();
        }

        /// <summary>
        /// Expires the strong references.
        /// </summary>
        private void ExpireStrongReferences()
        {
            // The Keys snapshot lets entries be removed during the loop without breaking
            // enumeration.
            var keys = _strongReferences.Keys;
            var now = DateTime.Now;

            foreach ( var key in keys )
            {
                if ( _strongReferences.TryGetValue( key, out var strongRef ) )
                {
                    // Removing the strong entry leaves the weak entry, so the value stays
                    // retrievable while something else still holds it.
                    if ( now > strongRef.ExpiresDateTime )
                    {
                        _strongReferences.TryRemove( key, out _ );
                    }
                }
            }
        }

        /// <summary>
        /// Expires the weak references.
        /// </summary>
        private void ExpireWeakReferences()
        {
            var keys = _weakReferences.Keys;
            var now = DateTime.Now;

            foreach ( var key in keys )
            {
                if ( _weakReferences.TryGetValue( key, out var weakRef ) )
                {
                    if ( !weakRef.Value.IsAlive || now > weakRef.ExpiresDateTime )
                    {
                        _weakReferences.TryRemove( key, out _ );
                    }
                }
            }
        }

        private class WeakMemoryReference
        {
            public DateTime CreatedDateTime { get; }

            public DateTime ExpiresDateTime { get; }

            public WeakReference Value { get; }

            public WeakMemoryReference( object value, TimeSpan lifetime )
            {
                CreatedDateTime = DateTime.Now;
                ExpiresDateTime = CreatedDateTime.Add( lifetime );
                Value = new WeakReference( value );
            }
        }

        private class StrongMemoryReference
        {
            public DateTime ExpiresDateTime { get; }

            public object Value { get; }

            public StrongMemoryReference( object value, TimeSpan lifetime )
            {
                Value = value;
                ExpiresDateTime = DateTime.Now.Add( lifetime );
            }
        }
    }
}
