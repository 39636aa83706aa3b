/*
 * Gives static access to the stored LocalSetting row, delegating lookup by id or Guid, saving and
 * clearing to one shared Data.Service.
 */
using System;
using System.Linq;
using IxroVo.Data;

namespace IxroVo.Models
{
    public static class LocalSettingService
    {
        static Data.Service<LocalSetting> _service;
        static LocalSettingService()
        {
            _service = new Data.Service<LocalSetting>();
        }

        public static LocalSetting GetCurrentSettings()
        {
            // Queries the table directly for its first row with no ordering, returning null before
            // any settings are saved.
            var localSetting = IxroVoDatabase.Instance.Connection.Table<LocalSetting>().FirstOrDefault();

            return localSetting;
        }

        public static LocalSetting Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalSetting Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalSetting item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
