/*
 * Defines a stored authorization rule made of an entity type and id, an order, an action, an
 * allow-or-deny flag and a group Guid. A static facade gets, saves and clears these rows through
 * one shared Service.
 */
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalAuth : Entity<LocalAuth>
    {
        public int EntityTypeId { get; set; }

        public int EntityId { get; set; }

        public int Order { get; set; }

        /// <summary>
        /// The SQLite mapping caps this column at 50 characters, and AllowOrDeny below at one.
        /// </summary>
        [MaxLength( 50 )]
        public string Action { get; set; }

        [MaxLength( 1 )]
        public string AllowOrDeny { get; set; }

        public Guid GroupGuid { get; set; }
    }

    public static class LocalAuthService
    {
        /// <summary>
        /// Created once by the static constructor and used by every call.
        /// </summary>
        static Service<LocalAuth> _service;

        static LocalAuthService()
        {
            _service = new Service<LocalAuth>();
        }

        public static LocalAuth Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalAuth Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalAuth item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
