/*
 * Stores campus records with a name, optional coordinates, a street address and a time zone. A
 * static facade lists, gets, saves and clears them through one shared Service.
 */
using IxroVo.Data;

namespace IxroVo.Models
{
    public class LocalCampus : Entity<LocalCampus>
    {
        public string Name { get; set; }

        /// <summary>
        /// Nullable, so a campus can be stored without a location. Check both coordinates before
        /// using them.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string Street1 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string PostalCode { get; set; }

        public string TimeZone { get; set; }
    }

    public static class LocalCampusService
    {
        /// <summary>
        /// Assigned once by the static constructor, before any facade method runs.
        /// </summary>
        static Service<LocalCampus> _service;

        static LocalCampusService()
        {
            _service = new Service<LocalCampus>();
        }

        public static IEnumerable<LocalCampus> All()
        {
            return _service.All();
        }

        public static LocalCampus Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalCampus Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalCampus item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
