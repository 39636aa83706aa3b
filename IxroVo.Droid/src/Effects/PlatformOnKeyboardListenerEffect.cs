using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using IxroVo.Droid.Widgets;
using IxroVo.UI.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName( "com.rockrms" )]
[assembly: ExportEffect( typeof( IxroVo.Droid.Effects.PlatformOnKeyboardListenerEffect ), "OnKeyboardListenerEffect" )]
namespace IxroVo.Droid.Effects
{
    /// <summary>
    /// Platform on keyboard listener effect.
    /// </summary>
    public class PlatformOnKeyboardListenerEffect : PlatformEffect
    {
        /// <summary>
        /// Shared by every instance of this effect. The first view to reach a window of an activity
        /// creates it and adds it as a pre-draw listener on that decor view; it is replaced when a
        /// view reaches another activity's window. Each instance only adds and removes its own
        /// handlers.
        /// </summary>
        private static KeyboardDetector _keyboardDetector;

        private IxroVo.UI.Effects.OnKeyboardListenerEffect ElementEffect => Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.OnKeyboardListenerEffect ) as IxroVo.UI.Effects.OnKeyboardListenerEffect;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            // Get the Android View that corresponds to the Element that the effect is attached to.
            var view = Control ?? Container;

            view.ViewAttachedToWindow += View_ViewAttachedToWindow;
        }

        /// <inheritdoc />
        protected override void OnDetached()
        {
            // Get the Android View that corresponds to the Element that the effect is attached to.
            var view = Control ?? Container;

            view.ViewAttachedToWindow -= View_ViewAttachedToWindow;

            if ( _keyboardDetector != null )
            {
                _keyboardDetector.KeyboardWillShow -= KeyboardDetector_KeyboardWillShow;
                _keyboardDetector.KeyboardWillHide -= KeyboardDetector_KeyboardWillHide;
            }
        }

        private void View_ViewAttachedToWindow( object sender, Android.Views.View.ViewAttachedToWindowEventArgs e )
        {
            var view = Control ?? Container;
            var contentView = view.RootView.FindViewById( Android.Resource.Id.Content );
            var window = ( contentView.Context as Activity ).Window;
            var decorView = window.DecorView;

            // A new activity has a new decor view, so the detector is rebuilt for it.
            if ( _keyboardDetector == null || !_keyboardDetector.DecorView.Equals( decorView ) )
            {
                if ( _keyboardDetector != null && _keyboardDetector.DecorView.ViewTreeObserver.IsAlive )
                {
                    _keyboardDetector.DecorView.ViewTreeObserver.RemoveOnPreDrawListener( _keyboardDetector );
                }

                // Heights are read from the RootContentLayout expected as the first child of the
                // activity's content frame.
                var contentLayout = ( decorView.FindViewById<ViewGroup>( Android.Resource.Id.Content ).GetChildAt( 0 ) as RootContentLayout );

                _keyboardDetector = new KeyboardDetector( decorView, contentLayout );
                decorView.ViewTreeObserver.AddOnPreDrawListener( _keyboardDetector );
            }

            // Runs on every attach to a window; OnDetached removes these handlers.
            _keyboardDetector.KeyboardWillShow -= KeyboardDetector_KeyboardWillShow;
            _keyboardDetector.KeyboardWillHide -= KeyboardDetector_KeyboardWillHide;
            _keyboardDetector.KeyboardWillShow += KeyboardDetector_KeyboardWillShow;
            _keyboardDetector.KeyboardWillHide += KeyboardDetector_KeyboardWillHide;
        }

        private void KeyboardDetector_KeyboardWillShow( object sender, UI.Effects.OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            // The Forms effect is looked up on each event, so nothing is raised once it has been
            // removed from the element.
            ElementEffect?.RaiseKeyboardWillShow( e );
        }

        private void KeyboardDetector_KeyboardWillHide( object sender, UI.Effects.OnKeyboardListenerEffect.KeyboardEventArgs e )
        {
            ElementEffect?.RaiseKeyboardWillHide( e );
        }

        #region Classes

        private class KeyboardDetector : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
        {
            private readonly RootContentLayout _contentLayout;

            private readonly int _navigationBarHeight;

            private bool _isKeyboardVisible;

            /// <summary>
            /// -1 means no height has been seen yet, so the first pass only records the height and
            /// raises no event.
            /// </summary>
            private int _previousHeight = -1;

            public event EventHandler<OnKeyboardListenerEffect.KeyboardEventArgs> KeyboardWillShow;

            public event EventHandler<OnKeyboardListenerEffect.KeyboardEventArgs> KeyboardWillHide;

            public Android.Views.View DecorView { get; }

            public KeyboardDetector( Android.Views.View decorView, RootContentLayout contentLayout )
            {
                DecorView = decorView;
                _contentLayout = contentLayout;

                // If the platform dimension isn't found the height stays 0, so any non-zero
                // background height counts as a keyboard.
                var navigationBarHeightResourceId = decorView.Resources.GetIdentifier( "navigation_bar_height", "dimen", "android" );
                if ( navigationBarHeightResourceId > 0 )
                {
                    _navigationBarHeight = decorView.Resources.GetDimensionPixelSize( navigationBarHeightResourceId );
                }
            }

            public bool OnPreDraw()
            {
                Detect();
                // Returning true lets the frame draw; detection never cancels it.
                return true;
            }

            private void Detect()
            {
                var contentHeight = _contentLayout.ContentView.Height;

                // To prevent unnecessary processing, we're only going to do anything at all if the values change.
                if ( contentHeight == _previousHeight )
                {
                    return;
                }

                if ( _previousHeight != -1 )
                {
                    // The keyboard counts as visible when the navigation bar background view is
                    // measured taller than the system navigation bar, e.g. 900 px against a 48 px
                    // bar. Equal or smaller means hidden.
                    var isKeyboardVisible = _contentLayout.NavigationBarBackgroundView.MeasuredHeight > _navigationBarHeight;

                    if ( isKeyboardVisible != _isKeyboardVisible )
                    {
                        _isKeyboardVisible = isKeyboardVisible;

                        if ( _isKeyboardVisible )
                        {
                            // No keyboard size is measured, so the event arguments are all zero.
                            KeyboardWillShow?.Invoke( this, new OnKeyboardListenerEffect.KeyboardEventArgs( 0, 0, 0 ) );
                        }
                        else
                        {
                            KeyboardWillHide?.Invoke( this, new OnKeyboardListenerEffect.KeyboardEventArgs( 0, 0, 0 ) );
                        }
                    }
                }

                _previousHeight = contentHeight;
            }
        }

        #endregion
    }
}
