// Stand-in for the Mopups library (not served here): the popup navigation service. Popups go on
// the modal stack of the app's current window, on top of the current page, and the service keeps
// its own list of the popups it has shown.

using Mopups.Events;
using Mopups.Pages;

namespace Mopups.Services
{
    /// <summary>
    /// Shows and hides popup pages.
    /// </summary>
    public class MopupService
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        /// <summary>
        /// Gets the service the app uses.
        /// </summary>
        public static MopupService Instance { get; } = new MopupService();

        /// <summary>
        /// Raised before a popup is pushed.
        /// </summary>
        public event EventHandler<PopupNavigationEventArgs> Pushing;

        /// <summary>
        /// Raised before a popup is popped or removed.
        /// </summary>
        public event EventHandler<PopupNavigationEventArgs> Popping;

        /// <summary>
        /// Gets the popups shown now, the topmost last.
        /// </summary>
        public IReadOnlyList<PopupPage> PopupStack => _popupStack.ToList();

        /// <summary>
        /// Gets the navigation of the app's current window, or <c>null</c> when there is none.
        /// </summary>
        private static INavigation Navigation => Application.Current?.Windows.LastOrDefault()?.Navigation;

        /// <summary>
        /// Shows a popup on top of the current page.
        /// </summary>
        /// <param name="page">The popup.</param>
        /// <param name="animate">Whether to play the popup's animation.</param>
        public async Task PushAsync( PopupPage page, bool animate = true )
        {
            Pushing?.Invoke( this, new PopupNavigationEventArgs( page, animate ) );

            var animation = animate ? page.Animation : null;
            animation?.Preparing( page.Content, page );
            _popupStack.Add( page );

            if ( Navigation != null )
            {
                await Navigation.PushModalAsync( page, false );
            }

            if ( animation != null )
            {
                await animation.Appearing( page.Content, page );
            }
        }

        /// <summary>
        /// Hides the topmost popup.
        /// </summary>
        /// <param name="animate">Whether to play the popup's animation.</param>
        public Task PopAsync( bool animate = true )
        {
            return _popupStack.Count == 0 ? Task.CompletedTask : RemovePageAsync( _popupStack[_popupStack.Count - 1], animate );
        }

        /// <summary>
        /// Hides a popup, wherever it is in the stack.
        /// </summary>
        /// <param name="page">The popup.</param>
        /// <param name="animate">Whether to play the popup's animation.</param>
        public async Task RemovePageAsync( PopupPage page, bool animate = true )
        {
            if ( !_popupStack.Contains( page ) )
            {
                return;
            }

            Popping?.Invoke( this, new PopupNavigationEventArgs( page, animate ) );
            _popupStack.Remove( page );

            if ( animate && page.Animation != null )
            {
                await page.Animation.Disappearing( page.Content, page );
            }

            var navigation = Navigation;

            if ( navigation == null )
            {
                return;
            }

            // A window's modal stack only pops from the top, so a popup covered by another page
            // is hidden now and leaves the stack once it is on top again.
            if ( navigation.ModalStack.LastOrDefault() != page )
            {
                page.IsVisible = false;

                return;
            }

            await navigation.PopModalAsync( false );

            while ( navigation.ModalStack.LastOrDefault() is PopupPage covered && !_popupStack.Contains( covered ) )
            {
                await navigation.PopModalAsync( false );
            }
        }
    }
}
