using System;
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using IxroVo.Cms;
using ScrollView = Microsoft.Maui.Controls.ScrollView;

namespace IxroVo.Commands
{
    public class ScrollToVisibleCommand : AsyncCommand
    {
        #region Fields

        /// <summary>
        /// The maximum number of attempts to scroll to the target before giving up.
        /// </summary>
        private int _maxScrollAttempts = 3;

        /// <summary>
        /// The current number of attempts made to scroll to the target.
        /// </summary>
        private int _currentScrollAttempts = 0;

        #endregion

        /// <inheritdoc/>
        protected override async Task ExecuteCommandAsync( object parameter )
        {
            VisualElement anchor = null;
            var position = ScrollToPosition.MakeVisible;
            bool animated = true;
            int delay = 0;
            // Allow for either element or ScrollToVisibleParameters
            if ( parameter is ScrollToVisibleParameters scrollToVisibleParameters )
            {
                anchor = scrollToVisibleParameters.Anchor;
                position = scrollToVisibleParameters.Position;
                animated = scrollToVisibleParameters.Animated;
                delay = scrollToVisibleParameters.Delay;
            }
            else if ( parameter is VisualElement element )
            {
                anchor = element;
            }

            // An unrecognised parameter or a null Anchor does nothing.
            if ( anchor is null )
            {
                return;
            }

            await ScrollToAnchorAsync( anchor, position, animated, delay );

        }
        /// <summary>
        /// Scrolls the anchor visible in a scrollview.  This traverses the hierarchy to locate the scroll view.
        /// </summary>
        /// <param name="anchor">The target element to be brought into view.</param>
        /// <param name="position">The position relative to the visible part of the scroll view.</param>
        /// <param name="animated">If True, this will scroll using an animation</param>
        /// <param name="delay">The amount of milliseconds to delay before scrolling</param>
        /// <returns></returns>
        private async Task ScrollToAnchorAsync( VisualElement anchor, ScrollToPosition position, bool animated, int delay )
        {
            var scrollView = anchor.ClosestAncestor<ScrollView>();

            if ( scrollView is not null )
            {
                // Scrolling runs on the scroll view's dispatcher; the delay happens there too,
                // before the scroll.
                await scrollView.Dispatcher.DispatchAsync( async () =>
                {
                    if ( delay > 0 )
                    {
                        await Task.Delay( delay );
                    }

                    await scrollView.ScrollToAsync( anchor, position, animated );
                } );
            }
            else if ( _currentScrollAttempts < _maxScrollAttempts )
            {
                // Keep trying to find a parent that's a scroll view since the content might still be loading.
                _currentScrollAttempts += 1;
                // Wait a 1/10 second for the UI to catchup.
                await Task.Delay( 100 );
                await ScrollToAnchorAsync( anchor, position, animated, delay );
            }
        }
    }
}
