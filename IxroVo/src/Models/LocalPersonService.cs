/*
 * Gives static access to stored LocalPerson rows, delegating lookup by id or Guid, saving and
 * delete-all to one shared Data.Service.
 */
using System;
using System.Linq;
using IxroVo.Data;

namespace IxroVo.Models
{
    public static class LocalPersonService
    {
        static Data.Service<LocalPerson> _service;
        static LocalPersonService()
        {
            _service = new Data.Service<LocalPerson>();
        }

        public static LocalPerson GetCurrentPerson()
        {
            // Reads the table directly and takes its first row with no ordering; null when no
            // person is stored.
            var localPerson = IxroVoDatabase.Instance.Connection.Table<LocalPerson>().FirstOrDefault();

            return localPerson;
        }

        public static LocalPerson Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalPerson Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalPerson item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
