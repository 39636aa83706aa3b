/*
 * Stores string key/value pairs as entities and exposes a static facade over one shared Service
 * that lists them, sets a value by key, deletes by key and clears them.
 */
using IxroVo.Data;

namespace IxroVo.Models
{
    /// <summary>
    /// A key/value pair.
    /// </summary>
    public class LocalAppValue : Entity<LocalAppValue>
    {
        public string Key
        {
            get; set;
        }

        public string Value
        {
            get; set;
        }
    }

    public static class LocalAppValueService
    {
        static readonly Service<LocalAppValue> _service;

        static LocalAppValueService()
        {
            _service = new Service<LocalAppValue>();
        }

        public static IEnumerable<LocalAppValue> All()
        {
            return _service.All();
        }

        public static void UpdateValue( string key, string value )
        {
            // The first stored row with this key is reused; if none exists, a new entity carrying
            // the key is created. If several rows share the key, only the first gets the new
            // value.
            var localValue = _service.Where( a => a.Key == key ).FirstOrDefault() ?? new LocalAppValue() { Key = key };

            localValue.Value = value;

            _service.Save( localValue );
        }

        public static void Delete( string key )
        {
            // Removes every row with this key, not just the first one.
            _service.Delete( a => a.Key == key );
        }

        public static LocalAppValue Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalAppValue Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalAppValue item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
