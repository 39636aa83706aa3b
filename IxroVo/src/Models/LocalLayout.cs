/*
 * Stores named layouts that hold XAML text, with a static facade over a shared Service.
 * LocalPage.Layout resolves a page's LayoutId through Get(int).
 */
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalLayout : Entity<LocalLayout>
    {
        /// <summary>
        /// The SQLite mapping caps the name at 100 characters.
        /// </summary>
        [MaxLength( 100 )]
        public string Name { get; set; }

        public string LayoutXaml { get; set; }
    }

    public static class LocalLayoutService
    {
        static Service<LocalLayout> _service;

        static LocalLayoutService()
        {
            _service = new Service<LocalLayout>();
        }

        public static LocalLayout Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalLayout Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalLayout item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
