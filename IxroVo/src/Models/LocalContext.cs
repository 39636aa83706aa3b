/*
 * Stores named context entries, each name unique in the table. A static facade looks them up by
 * name or id and raises ContextHasChanged after each save, delete or clear, so listeners can react
 * to changes.
 */
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalContext : Entity<LocalContext>
    {
        /// <summary>
        /// The context used when an individual has selected a campus.
        /// </summary>
        public const string CAMPUS = "Campus";

        /// <summary>
        /// The name of the Context. For example, "CampusId"
        /// </summary>
        [Unique]
        public string Name { get; set; }
    }

    public class LocalContextService
    {
        static readonly Service<LocalContext> _service;

        /// <summary>
        /// Static event raised with a null sender and empty args. Handlers stay attached until they
        /// unsubscribe.
        /// </summary>
        public static event EventHandler ContextHasChanged;

        static LocalContextService()
        {
            _service = new Service<LocalContext>();
        }

        public static IEnumerable<LocalContext> All()
        {
            return _service.All();
        }

        public static LocalContext GetByName( string name )
        {
            // Returns null when no context has this name. The Unique constraint on Name allows at
            // most one match.
            return _service.Where( ctx => ctx.Name == name ).FirstOrDefault();
        }

        public static LocalContext Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalContext Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalContext item )
        {
            _service.Save( item );

            // Raised only after the save call returns, so handlers read the stored state. If Save
            // throws, the event is not raised.
            ContextHasChanged?.Invoke( null, EventArgs.Empty );
        }

        public static void Delete( LocalContext item )
        {
            // Matches by Id only, so the passed object just needs the correct Id.
            _service.Delete( ctx => ctx.Id == item.Id );
        
            ContextHasChanged?.Invoke( null, EventArgs.Empty );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();

            ContextHasChanged?.Invoke( null, EventArgs.Empty );
        }
    }
}
