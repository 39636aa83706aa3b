// Stand-in for the Mopups library (not served here): the popup navigation service. As Mopups does,
// it keeps its popups on a stack of its own, apart from the window's modal stack: a popup's parent is
// the page of the app's current window (so its bindings and alerts find the window), it is told that
// it appears and disappears, and it is shown on top of the current page and its modal pages.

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
        /// Gets the page of the app's current window, or <c>null</c> when there is none.
        /// </summary>
        private static Page WindowPage => Application.Current?.Windows.LastOrDefault()?.Page;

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
            page.Parent = WindowPage;
            page.SendAppearing();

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
        /// Hides a popup, wherever it is in the stack, on the UI thread.
        /// </summary>
        /// <param name="page">The popup.</param>
        /// <param name="animate">Whether to play the popup's animation.</param>
        public Task RemovePageAsync( PopupPage page, bool animate = true )
        {
            return MainThread.IsMainThread ? RemoveAsync( page, animate ) : MainThread.InvokeOnMainThreadAsync( () => RemoveAsync( page, animate ) );
        }

        /// <summary>
        /// Hides a popup; runs on the UI thread.
        /// </summary>
        private async Task RemoveAsync( PopupPage page, bool animate )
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

            page.SendDisappearing();
            page.Parent = null;
        }
    }
}
