/*
 * Detects the soft keyboard showing and hiding by checking the root content layout before each
 * draw. Results are forwarded as events on the element's OnKeyboardListenerEffect. When a view
 * attaches to a window, one static KeyboardDetector is built per decor view and registered as a
 * pre-draw listener. A view in a different decor view replaces that detector. Each effect instance
 * subscribes its own handlers, which look up the element's effect when an event is raised.
 * Visibility is inferred by comparing the measured height of the navigation-bar background view
 * with the system navigation bar height.
 */
using Android.Views;
using Android.App;
using Microsoft.Maui.Controls.Platform;
using IxroVo.UI.Effects;
using Android.Content;
using IxroVo.Droid.Widgets;
using Android.Util;
using System.Linq;
using AView = Android.Views.View;
using static Android.Provider.Contacts;
using CommunityToolkit.Maui;
using System;
using static Xamarin.Google.Android.Material.Timepicker.MaterialTimePicker;
using static IxroVo.UI.Effects.OnKeyboardListenerEffect;
using Android.Media;
using Android.Runtime;
using System.Diagnostics;

namespace IxroVo.Droid.Effects
{
    public class PlatformOnKeyboardListenerEffect : PlatformEffect
    {
        /// <summary>
        /// Looked up on each access; it is null if the element has no such effect, and events are
        /// then dropped.
        /// </summary>
        private OnKeyboardListenerEffect ElementEffect
        {
            get
            {
                return Element.Effects.FirstOrDefault(e => e is OnKeyboardListenerEffect) as OnKeyboardListenerEffect;
            }
        }

        protected override void OnAttached()
        {
            var control = Control ?? Container;
            // Setup is deferred to window attach, where the root view and its activity's decor
            // view are looked up.
            control.ViewAttachedToWindow += View_ViewAttachedToWindow;
        }

        protected override void OnDetached()
        {
            var control = Control ?? Container;
            control.ViewAttachedToWindow -= View_ViewAttachedToWindow;

            // Only this instance's handlers are removed; the static detector and its pre-draw
            // listener stay registered.
            if (_keyboardDetector != null)
            {
                _keyboardDetector.KeyboardWillShow -= KeyboardDetector_KeyboardWillShow;
                _keyboardDetector.KeyboardWillHide -= KeyboardDetector_KeyboardWillHide;
                _keyboardDetector.KeyboardWillChange -= KeyboardDetector_KeyboardWillChange;
            }
        }

        void View_ViewAttachedToWindow( object sender, AView.ViewAttachedToWindowEventArgs e )
        {
            var control = Control ?? Container;

            // Built once per decor view and then reused. Later attaches only add their handlers.
            var decorView = ((Activity)control.RootView.FindViewById(Android.Resource.Id.Content).Context).Window.DecorView;
            // When the decor view differs, the old listener is removed first, but only if its
            // observer is still alive, because Android throws when a dead ViewTreeObserver is
            // used.
            if (_keyboardDetector == null || !_keyboardDetector.DecorView.Equals(decorView))
            {
                if (_keyboardDetector != null && _keyboardDetector.DecorView.ViewTreeObserver.IsAlive)
                {
                    _keyboardDetector.DecorView.ViewTreeObserver.RemoveOnPreDrawListener(_keyboardDetector);
                }
                // The first child of the content frame is expected to be a RootContentLayout,
                // whose ContentView and NavigationBarBackgroundView the detector reads.
                var contentLayout = decorView.FindViewById<ViewGroup>(Android.Resource.Id.Content).GetChildAt(0) as RootContentLayout;

                _keyboardDetector = new KeyboardDetector(decorView, contentLayout);

                // ViewTreeObserver.PreDraw fires before the contents of a view's layout has changed (or visibility, etc...), this has the benefit of getting an accurate measurement.
                decorView.ViewTreeObserver.AddOnPreDrawListener(_keyboardDetector);
            }

            // Removing before adding keeps this instance subscribed once across repeated attaches.
            // Because the detector is static, handlers from every attached instance accumulate on
            // it.
            _keyboardDetector.KeyboardWillShow -= KeyboardDetector_KeyboardWillShow;
            _keyboardDetector.KeyboardWillHide -= KeyboardDetector_KeyboardWillHide;
            _keyboardDetector.KeyboardWillChange -= KeyboardDetector_KeyboardWillChange;
            _keyboardDetector.KeyboardWillShow += KeyboardDetector_KeyboardWillShow;
            _keyboardDetector.KeyboardWillHide += KeyboardDetector_KeyboardWillHide;
            _keyboardDetector.KeyboardWillChange += KeyboardDetector_KeyboardWillChange;
        }

        private void KeyboardDetector_KeyboardWillChange( object sender, KeyboardEventArgs e )
        {
            ElementEffect?.RaiseKeyboardWillChange( e );
        }

        private void KeyboardDetector_KeyboardWillShow( object sender, KeyboardEventArgs e )
        {
            ElementEffect?.RaiseKeyboardWillShow( e );
        }

        private void KeyboardDetector_KeyboardWillHide( object sender, KeyboardEventArgs e )
        {
            ElementEffect?.RaiseKeyboardWillHide( e );
        }

        /// <summary>
        /// Static, so one detector is shared by all instances of this effect.
        /// </summary>
        private static KeyboardDetector _keyboardDetector;

        private class KeyboardDetector : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
        {
            private readonly RootContentLayout _contentLayout;
            /// <summary>
            /// Stays zero if the system resource is not found; any positive background height then
            /// counts as keyboard visible.
            /// </summary>
            private readonly int _navigationBarHeight;
            /// <summary>
            /// A value of -1 means no height has been recorded yet, so the first Detect only stores
            /// the height.
            /// </summary>
            private int _previousHeight = -1;
            private bool _isKeyboardVisible;

            public AView DecorView { get; }

            public KeyboardDetector(global::Android.Views.View decorView, RootContentLayout contentLayout)
            {
                DecorView = decorView;
                _contentLayout = contentLayout;

                var navigationBarHeightResId = decorView.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
                if (navigationBarHeightResId > 0)
                {
                    _navigationBarHeight = decorView.Resources.GetDimensionPixelSize(navigationBarHeightResId);
                }
            }
            
            public bool OnPreDraw()
            {
                Detect();
                // Returning true lets the draw go ahead.
                return true;
            }
            
            private void Detect()
            {
                // A height change only triggers a check; visibility itself is decided from the
                // navigation-bar background view.
                var height = _contentLayout.ContentView.Height;

                if (height == _previousHeight)
                {
                    return;
                }

                if ( _previousHeight != -1 )
                {
                    // Example: with a 48 px navigation bar, a measured height of 48 means hidden
                    // and 900 means visible.
                    var isKeyboardVisible = _contentLayout.NavigationBarBackgroundView.MeasuredHeight > _navigationBarHeight;

                    // Events are raised only when the state flips, not on every height change.
                    if ( isKeyboardVisible != _isKeyboardVisible )
                    {
                        _isKeyboardVisible = isKeyboardVisible;

                        if ( _isKeyboardVisible )
                        {
                            // The arguments carry zeros. Show or Hide fires before WillChange,
                            // which receives the visible flag as its fourth argument.
                            KeyboardWillShow?.Invoke( this, new KeyboardEventArgs(0,0,0) );
                            KeyboardWillChange?.Invoke( this, new KeyboardEventArgs( 0, 0, 0, true ) );
                        }
                        else
                        {
                            KeyboardWillHide?.Invoke( this, new KeyboardEventArgs( 0, 0, 0 ) );
                            KeyboardWillChange?.Invoke( this, new KeyboardEventArgs( 0, 0, 0, false ) );
                        }
                    }    
                }

                _previousHeight = height;
            }

            public event EventHandler<KeyboardEventArgs> KeyboardWillShow;
            public event EventHandler<KeyboardEventArgs> KeyboardWillHide;
            public event EventHandler<KeyboardEventArgs> KeyboardWillChange;
        }
    }
}
