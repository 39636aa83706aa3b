using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Maui.Storage;

using SQLite;

namespace IxroVo.Cache
{
    /// <summary>
    /// A SQLite based cache that will store information on the device. If not expiration
    /// duration is used, it will be considered expired when the applciation is restarted.
    /// </summary>
    /// <seealso cref="ICache" />
    public class PersistedCache : ICache, IDisposable
    {
        #region Sub-Types

        /// <summary>
        /// Represents a row in the cache table
        /// </summary>
        private class CachedItem
        {
            /// <summary>
            /// An Id of 0 marks a row that has not been inserted yet; AddOrUpdate relies on this.
            /// </summary>
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public string Key { get; set; }

            public string Content { get; set; }

            /// <summary>
            /// Set on every write; TryGet measures the caller's duration from this time.
            /// </summary>
            public DateTime CacheDateTime { get; set; }

            /// <summary>
            /// Write time plus the duration or default; only the timer sweep reads it, so TryGet
            /// without a duration can return a row past this time until the next sweep.
            /// </summary>
            public DateTime HardExpireDateTime { get; set; }
        }

        #endregion

        #region Fields

        private TimeSpan _defaultDuration;

        private SQLiteConnection _connection;

        private Timer _expireTimer;

        #endregion

        #region Properties

        public string StoreId { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default duration is one day.
        /// </summary>
        public PersistedCache( string storeId ) : this( storeId, new TimeSpan( 1, 0, 0, 0 ) )
        {
        }
        /// <summary>
        /// Serializes every use of _connection, including reads, so find-then-insert in AddOrUpdate
        /// cannot race and create duplicate keys.
        /// </summary>
        private object _connectionLock = new object();

        public PersistedCache( string storeId, TimeSpan defaultDuration )
        {
            StoreId = storeId;
            _defaultDuration = defaultDuration;

            if ( !Directory.Exists( FileSystem.CacheDirectory ) )
            {
                Directory.CreateDirectory( FileSystem.CacheDirectory );
            }

            // Each store id gets its own database file, so store ids must be valid file names and
            // distinct caches need distinct ids.
            var path = Path.Combine( FileSystem.CacheDirectory, $"{storeId}.cachedb" );
            _connection = new SQLiteConnection( path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true );
            _connection.CreateTable<CachedItem>();

            // Sweeps hard-expired rows every 10 minutes, first run 10 minutes after construction.
            _expireTimer = new Timer( ExpireCache, null, 600000, 600000 );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the or updates the specified value to the cache.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The unique key that represents this cached item</param>
        /// <param name="duration">The duration to cache the object before it expires</param>
        /// <param name="value"></param>
        /// <returns>
        /// The value that was added or updated.
        /// </returns>
        public T AddOrUpdate<T>( string key, TimeSpan? duration, T value )
        {
            lock ( _connectionLock )
            {
                // Lookup by key inside the lock; Key has no unique constraint, so uniqueness
                // depends on all writes going through this method.
                var result = _connection.Table<CachedItem>().Where( a => a.Key == key ).FirstOrDefault();

                if ( result == null )
                {
                    result = new CachedItem
                    {
                        Key = key
                    };
                }

                // Stored as JSON, so only serializable state survives and reads produce a new
                // object rather than the one passed in.
                result.Content = value.ToJson();
                result.CacheDateTime = DateTime.Now;
                result.HardExpireDateTime = result.CacheDateTime.Add( duration ?? _defaultDuration );

                if ( result.Id == 0 )
                {
                    _connection.Insert( result );
                }
                else
                {
                    _connection.Update( result );
                }

                // Returns the caller's original object, not a deserialized copy.
                return value;
            }
        }

        /// <summary>
        /// Tries to get the item with the specified key from the cache.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The unique key that represents the object to retrieve from the cache</param>
        /// <param name="duration">The duration to consider the object valid.</param>
        /// <param name="value">The value is set to the object that was retrieved from the cache. This will be <c>null</c> if the object did not exist.</param>
        /// <returns>
        /// <c>true</c> if the object was retrieved from the cache; otherwise <c>false</c>
        /// </returns>
        public bool TryGet<T>( string key, TimeSpan? duration, out T value )
        {
            lock ( _connectionLock )
            {
                var result = _connection.Table<CachedItem>().Where( a => a.Key == key ).FirstOrDefault();

                if ( result == null )
                {
                    value = default;
                    return false;
                }

                if ( duration.HasValue )
                {
                    // Age is measured from the last write; e.g. written at 10:00 with a 30 minute
                    // duration, a read at 10:31 deletes the row and misses.
                    if ( result.CacheDateTime.Add( duration.Value ) < DateTime.Now )
                    {
                        _connection.Delete<CachedItem>( result.Id );

                        value = default;
                        return false;
                    }
                }

                // A row that exists but does not parse still reports a hit, with a null or default
                // value.
                value = result.Content.FromJsonOrNull<T>();
                return true;
            }
        }

        /// <summary>
        /// Gets the item from cache or provides a way to load the item if it does not exist in cache.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="factory">A factory that will be used to load an un-cached value.</param>
        /// <returns>An instance of T</returns>
        public T GetOrAdd<T>( string key, TimeSpan? duration, Func<T> factory )
        {
            if ( TryGet<T>( key, duration, out var value ) )
            {
                return value;
            }

            // Not atomic: the lock is released between the lookup and the write, so concurrent
            // callers may each run the factory.
            return AddOrUpdate( key, duration, factory() );
        }

        /// <summary>
        /// Gets the item from cache or provides a way to load the item if it does not exist in cache.
        /// </summary>
        /// <typeparam name="T">The type of object to return.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="factory">A factory that will be used to load an un-cached value.</param>
        /// <returns>An instance of T</returns>
        public async Task<T> GetOrAddAsync<T>( string key, TimeSpan? duration, Func<Task<T>> factory )
        {
            if ( TryGet<T>( key, duration, out var value ) )
            {
                return value;
            }

            return AddOrUpdate( key, duration, await factory() );
        }

        /// <summary>
        /// Removes all items from this cache storage.
        /// </summary>
        public void Empty()
        {
            lock ( _connectionLock )
            {
                _connection.DeleteAll<CachedItem>();
            }
        }

        /// <summary>
        /// Toss out items that need to expire from the cache.
        /// </summary>
        /// <param name="timerState">State of the timer.</param>
        private void ExpireCache( object timerState )
        {
            DateTime now = DateTime.Now;

            lock ( _connectionLock )
            {
                // Runs on a timer thread; the lock keeps it from interleaving with reads and
                // writes.
                if ( _connection == null )
                {
                    return;
                }

                _connection.Table<CachedItem>().Delete( a => a.HardExpireDateTime < now );
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The connection is closed under the lock so no in-flight call uses it mid-dispose;
            // later calls will hit a null connection.
            lock ( _connectionLock )
            {
                if ( _connection != null )
                {
                    _connection.Dispose();
                    _connection = null;
                }
            }

            if ( _expireTimer != null )
            {
                _expireTimer.Dispose();
                _expireTimer = null;
            }
        }

        #endregion
    }
}
