using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using IxroVo.Droid.Widgets;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace IxroVo.Droid
{
    public class FullscreenPages
    {
        /// <summary>
        /// Lets content lay out behind the status and navigation bars without hiding them.
        /// </summary>
        private const SystemUiFlags _defaultFlags = SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable;
        /// <summary>
        /// Added only for pages that ask to hide the system bars; with the sticky immersive flags,
        /// a swipe shows the bars only for a moment.
        /// </summary>
        private const SystemUiFlags _hideSystemBarFlags = SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation | SystemUiFlags.Immersive | SystemUiFlags.ImmersiveSticky;
        /// <summary>
        /// True from the start of a push or pop until one UI pass after its animation; back presses
        /// are swallowed in that time.
        /// </summary>
        private bool _isAnimating;
        private static FullscreenPages _instance;
        private readonly List<FullscreenPage> _fullscreenPages = new List<FullscreenPage>();

        public static FullscreenPages Instance => _instance ?? ( _instance = new FullscreenPages() );

        /// <summary>
        /// The current Application.
        /// </summary>
        private Android.App.Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        //
        // Class used to track pages
        //
        private class FullscreenPage : IOnBackPressed
        {
            private readonly FullscreenPages _platform;

            public Page Page { get; }

            /// <summary>
            /// Settable because popping a lower page hands its saved value to the page above it.
            /// </summary>
            public StatusBarVisibility PreviousStatusBarVisibility { get; set; }

            public FullscreenPage( FullscreenPages platform, Page page, StatusBarVisibility previousStatusBarVisibility )
            {
                _platform = platform;
                Page = page;
                PreviousStatusBarVisibility = previousStatusBarVisibility;
            }

            public bool OnBackPressed()
            {
                return _platform.OnBackPressed();
            }
        }

        public async Task PushFullscreenPageAsync( Page page, bool animated = true )
        {
            var flags = _defaultFlags;
            var decorView = ( FrameLayout ) Activity.Window.DecorView;

            // Bail if we don't have MainActivity
            var rootView = ( ( Activity as MainActivity )?.RootLayout );

            // Thrown before any state changes, so a failed push leaves nothing to undo.
            if ( rootView == null )
            {
                throw new Exception( "Not running under MainActivity" );
            }

            // Parent the page to the app so that we have access to the app parent and its resources later on
            page.Parent = Application.Current.MainPage;

            // Create a renderer manually so we can handle the animation
            var renderer = page.GetOrCreateRenderer( Activity );

            _isAnimating = true;

            // Captured before the new flags are applied, so it holds the state to restore on pop.
            var fullscreenPage = new FullscreenPage( this, page, decorView.SystemUiVisibility );

            if ( page.GetHideSystemBarsInFullscreenPresentation() )
            {
                flags |= _hideSystemBarFlags;
            }

            if ( page.GetWantsEdgeToEdgeLayoutInFullscreen() )
            {
                rootView.AddView( renderer.View );
            }
            else
            {
                // Pages that don't want edge-to-edge go inside a SimpleSafeAreaFrameLayout wrapper
                // instead of straight into the root.
                var safeAreaLayout = new SimpleSafeAreaFrameLayout( Activity );
                rootView.AddView( safeAreaLayout );
                safeAreaLayout.AddView( renderer.View );
            }

            // Forms layout uses device-independent units, so the root's pixel size is converted
            // first.
            renderer.Element.Layout( new Rectangle( 0,
                0,
                Activity.FromPixels( rootView.Width ),
                Activity.FromPixels( rootView.Height ) ) );

            decorView.SystemUiVisibility = ( StatusBarVisibility ) flags;

            // track fullscreen page so when the back button is pressed we can restore the previous state
            ( Activity as MainActivity )?.AddBackButtonHandler( fullscreenPage );
            _fullscreenPages.Add( fullscreenPage );

            if ( animated )
            {
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

                // The page starts one full root height below its place, so it slides up over 350
                // ms.
                renderer.View.TranslationY = rootView.Height;
                renderer.View.Animate()
                    .TranslationY( 0 )
                    .SetInterpolator( new DecelerateInterpolator() )
                    .SetDuration( 350 )
                    .WithEndAction( new Java.Lang.Runnable( () => tcs.TrySetResult( true ) ) )
                    .Start();

                await tcs.Task;
            }

            // Waits one more UI pass after the animation before back presses are accepted again.
            await ViewPostAsync( renderer.View );
            _isAnimating = false;
        }

        public async Task PopFullscreenPageAsync( Page page, bool animated = true )
        {
            // A page that wasn't pushed here is ignored.
            var fullscreenPage = _fullscreenPages.FirstOrDefault( a => a.Page == page );
            if ( fullscreenPage == null )
            {
                return;
            }

            var decorView = ( FrameLayout ) Activity.Window.DecorView;
            var renderer = Xamarin.Forms.Platform.Android.Platform.GetRenderer( page );
            // This is whatever the view was added to: the root layout or the safe-area wrapper.
            var rootView = renderer.View.Parent as FrameLayout;

            _isAnimating = true;

            // Either restore the previous status bar visibility or hand it to the next page on the stack
            if ( fullscreenPage == _fullscreenPages.Last() )
            {
                // Only the topmost page restores the decor view directly.
                decorView.SystemUiVisibility = fullscreenPage.PreviousStatusBarVisibility;
            }
            else
            {
                // take what we have stored and apply it to the next (higher on stack) page.
                var nextPage = _fullscreenPages
                    .SkipWhile( a => a != fullscreenPage )
                    .Skip( 1 )
                    .First();

                // Hands the saved state up the stack. E.g. A is pushed over state S0, then B over
                // A's flags S1. Popping A gives B S0, so popping B later restores S0.
                nextPage.PreviousStatusBarVisibility = fullscreenPage.PreviousStatusBarVisibility;
            }

            if ( renderer != null )
            {
                if ( animated )
                {
                    TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

                    renderer.View.Animate()
                        .TranslationY(rootView.Height )
                        .SetInterpolator( new AccelerateInterpolator() )
                        .SetDuration( 350 )
                        .WithEndAction( new Java.Lang.Runnable( () => tcs.TrySetResult( true ) ) )
                        .Start();

                    await tcs.Task;
                }

                rootView.RemoveView( renderer.View );
                if ( rootView is SimpleSafeAreaFrameLayout && rootView.Parent is ViewGroup wrapperParent )
                {
                    // The safe-area wrapper was added only for this page, so it leaves with it.
                    wrapperParent.RemoveView( rootView );
                    rootView = wrapperParent as FrameLayout;
                }
                if ( renderer.Element != null )
                {
                    // Undoes the Parent that was set on push.
                    renderer.Element.Parent = null;
                }
            }

            ( Activity as MainActivity )?.RemoveBackButtonHandler( fullscreenPage );
            _fullscreenPages.Remove( fullscreenPage );

            await ViewPostAsync( rootView );
            _isAnimating = false;
        }

        /// <summary>
        /// Posts to the view if valid, otherwise returns a completed task - preventing a null reference.
        /// </summary>
        /// <param name="view">The view to post to (on the UI thread) if not null.</param>
        private static Task ViewPostAsync( AView view )
        {
            return view == null? Task.CompletedTask : view.PostAsync( () => { } );
        }

        /// <summary>
        /// Device back button pressed, we need to ensure any pages that previously
        /// changed the StatusBarVisibility revert that change so we have a fresh page.
        /// </summary>
        private bool OnBackPressed()
        {
            // Back presses during a push or pop are consumed and ignored.
            if ( _isAnimating )
            {
                return true;
            }

            if ( _fullscreenPages.Any() )
            {
                var fullscreenPage = _fullscreenPages.Last();

                // Give the inner app a chance to handle the message
                // Otherwise close the fullscreen page
                if ( !fullscreenPage.Page.SendBackButtonPressed() )
                {
                    // Not awaited. Pop sets _isAnimating before its first await, so further
                    // presses are ignored until it finishes.
                    PopFullscreenPageAsync( fullscreenPage.Page );
                }
                return true;
            }

            // Every path returns true, so back is always consumed whenever this handler is called.
            return true;
        }
    }
}
