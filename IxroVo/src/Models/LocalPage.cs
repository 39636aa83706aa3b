/*
 * Stores app pages as a tree linked by ParentPageId and builds the top-level navigation from it.
 * The homepage is the first page with no parent. Top-level navigation is that homepage plus its
 * direct children, filtered by a visibility rule. The rule depends on the connected server
 * version: older servers use the obsolete DisplayInNav flag, newer ones use DisplayInNavWhen, and
 * both paths check the page's authorization rules where required.
 */
using Rock.Common.Mobile.Enums;
using IxroVo.Data;
using IxroVo.Security;
using SQLite;

namespace IxroVo.Models
{
    public class LocalPage : Entity<LocalPage>
    {
        [MaxLength( 100 )]
        public string Title { get; set; }

        [Obsolete("This was replaced in Core v15.1 and shell v5.0 to use the DisplayInNavWhen property.")]
        public bool DisplayInNav { get; set; }

        public DisplayInNavWhen DisplayInNavWhen { get; set; }

        [MaxLength( 500 )]
        public string IconUrl { get; set; }

        public int LayoutId { get; set; }

        public int Order { get; set; }

        public int? ParentPageId { get; set; }

        public string LavaEventHandler { get; set; }

        public string AuthorizationRules { get; set; }

        public string CssClasses { get; set; }

        public string CssStyles { get; set; }

        public bool HideNavigationBar { get; set; }

        public bool ShowFullScreen { get; set; }

        public bool AutoRefresh { get; set; }

        public string WebPageUrl { get; set; }

        public MobilePageType PageType { get; set; }

        /// <summary>
        /// This is not a stored column. Each read queries the layout table again by LayoutId, so
        /// keep the result if you need it more than once.
        /// </summary>
        [Ignore]
        public LocalLayout Layout
        {
            get
            {
                return LocalLayoutService.Get( LayoutId );
            }
        }
    }

    public static class LocalPageService
    {
        static readonly Service<LocalPage> _service;

        static LocalPageService()
        {
            _service = new Service<LocalPage>();
        }

        public static LocalPage GetHomepage()
        {
            // If several pages have no parent, the first row the table returns wins. The result is
            // null when no such page exists.
            return IxroVoDatabase.Instance.Connection.Table<LocalPage>().Where( p => p.ParentPageId == null ).FirstOrDefault();
        }

        public static List<LocalPage> GetTopLevelNavigation()
        {
            var homepage = GetHomepage();
            // With no homepage there is nothing to navigate, so callers get an empty list instead
            // of null.
            if ( homepage == null )
            {
                return new List<LocalPage>();
            }

            // The homepage itself is included next to its direct children. Grandchildren are not.
            List<LocalPage> pages = IxroVoDatabase.Instance.Connection.Table<LocalPage>().Where( p => p.Id == homepage.Id || p.ParentPageId == homepage.Id ).ToList();

            if ( AppState.Current.RockServerVersion <= new Version( 1, 15, 0, 16 ) )
            {
                return pages.Where( p => p.DisplayInNav && Authorization.IsAuthorized( p.AuthorizationRules ) ).ToList();
            }
            else
            {
                return pages.Where( p => ShouldDisplayPageInNavigation( p.DisplayInNavWhen, p.AuthorizationRules ) ).ToList();
            }
        }

        private static bool ShouldDisplayPageInNavigation( DisplayInNavWhen displayInNavWhen, string authorizationRules )
        {
            switch ( displayInNavWhen )
            {
                // Always shows the page without checking authorization rules.
                case DisplayInNavWhen.Always:
                    return true;

                case DisplayInNavWhen.WhenAllowed:
                    return Authorization.IsAuthorized( authorizationRules );

                // Never, and any enum value not listed here, hides the page.
                case DisplayInNavWhen.Never:
                default:
                    return false;
            }
        }

        public static void DeleteAll()
        {
            _service.DeleteAll();
        }

        public static LocalPage Get( int id )
        {
            return _service.Get( id );
        }

        public static LocalPage Get( Guid guid )
        {
            return _service.Get( guid );
        }

        public static void Save( LocalPage item )
        {
            _service.Save( item );
        }
    }
}
