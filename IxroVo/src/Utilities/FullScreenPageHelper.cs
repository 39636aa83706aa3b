namespace IxroVo.Utilities
{
    /// <summary>
    /// Shows a page over the whole screen, above the application's pages.
    /// </summary>
    public static class FullScreenPageHelper
    {
        /// <summary>
        /// Shows the page over the whole screen.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">If <c>true</c> the change is animated.</param>
        public static Task PushFullscreenPageAsync( Page page, bool animated )
        {
            return GetNavigation().PushModalAsync( page, animated );
        }

        /// <summary>
        /// Removes the page shown over the whole screen.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="animated">If <c>true</c> the change is animated.</param>
        public static async Task PopFullscreenPageAsync( Page page, bool animated )
        {
            var navigation = GetNavigation();

            if ( navigation.ModalStack.LastOrDefault() == page )
            {
                await navigation.PopModalAsync( animated );
            }
        }

        private static INavigation GetNavigation()
        {
            return Application.Current.Windows[0].Page.Navigation;
        }
    }
}
