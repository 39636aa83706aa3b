/*
 * Describes a stored page block: its zone, order, owning page, type, version requirement,
 * configuration, XAML wrappers, styling, device visibility and network needs. A static facade
 * reads and saves blocks. The page-scoped queries turn a page Guid into its integer Id through
 * LocalPageService, then filter the LocalBlock table directly on the SQLite connection instead of
 * going through the generic Service.
 */
using IxroVo.Data;
using SQLite;

namespace IxroVo.Models
{
    public class LocalBlock : Entity<LocalBlock>
    {
        [MaxLength( 100 )]
        public string Zone { get; set; }

        public int Order { get; set; }

        public int PageId { get; set; }

        [Obsolete( "Use BlockTypeGuid instead." )]
        public string BlockType { get; set; }

        public Guid BlockTypeGuid { get; set; }

        [Obsolete( "Use RequiredVersion instead." )]
        public int RequiredAbiVersion { get; set; }

        public string RequiredVersion { get; set; }

        public string ConfigurationValues { get; set; }

        public string AttributeValues { get; set; }

        public string PreXaml { get; set; }

        public string PostXaml { get; set; }

        public string CssClasses { get; set; }

        public string CssStyles { get; set; }

        /// <summary>
        /// New blocks are visible on both tablet and phone unless these flags are cleared.
        /// </summary>
        public bool ShowOnTablet { get; set; } = true;

        public bool ShowOnPhone { get; set; } = true;

        public bool RequiresNetwork { get; set; }

        public string NoNetworkContent { get; set; }

        public string AuthorizationRules { get; set; }
    }

    public static class LocalBlockService
    {
        static Service<LocalBlock> _service;

        static LocalBlockService()
        {
            _service = new Service<LocalBlock>();
        }

        public static List<LocalBlock> GetBlocksForPageZone( Guid pageGuid, string zone )
        {
            // Blocks store the page's integer Id rather than its Guid, so the Guid is resolved to
            // an Id first.
            var pageId = LocalPageService.Get( pageGuid ).Id;

            // Both conditions must hold. A block with the same zone name on another page is
            // excluded, and zone names are compared as exact strings.
            return IxroVoDatabase.Instance.Connection.Table<LocalBlock>().Where( b => b.Zone == zone && b.PageId == pageId ).ToList();
        }

        public static List<LocalBlock> GetBlocksForPage( Guid pageGuid )
        {
            var pageId = LocalPageService.Get( pageGuid ).Id;

            // Same lookup as above without the zone filter, so blocks in every zone of the page
            // are returned.
            return IxroVoDatabase.Instance.Connection.Table<LocalBlock>().Where( b => b.PageId == pageId ).ToList();
        }

        public static LocalBlock Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalBlock Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalBlock item )
        {
            _service.Save( item );
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }
    }
}
