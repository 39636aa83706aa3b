using System;
using System.Linq;
#if ANDROID
using Android.Views;
#endif
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Platform;
#if ANDROID
using IxroVo.Droid;
using AApplyWindowInsetsListener = Android.Views.View.IOnApplyWindowInsetsListener;
#endif
using View = Microsoft.Maui.Controls.View;

namespace IxroVo.Cms
{
    /// <summary>
    /// Pads an Android-backed view so its content stays out of system insets, updating as layout
    /// and insets change.
    /// </summary>
    public class SafeAreaPaddingBehavior : Behavior<View>
    {
#if ANDROID
        private View _virtualView;
        private SafeAreaEdge _edges;

        protected Android.Views.View PlatformView
            => _virtualView?.Handler?.PlatformView as Android.Views.View ?? throw new InvalidOperationException("Platform view is not available.");
#endif

        public SafeAreaEdge Edges { get; set; } = SafeAreaEdge.All;

#if ANDROID
        private ApplyWindowInsetsListener _windowInsetsListener;
#endif

        public SafeAreaPaddingBehavior()
        { 
        }

        public SafeAreaPaddingBehavior(SafeAreaEdge edges)
        {
            Edges = edges;
        }
#if ANDROID

        private void AttachedTo( View view )
        {
            // Only views with Padding are handled, and only one view per behavior instance. A
            // second attach is ignored.
            if ( view is not IPaddingElement || _virtualView != null )
            {
                return;
            }

            _virtualView = view;
            // Edges is copied at attach time, so changes made afterwards have no effect until the
            // behavior is attached again.
            _edges = Edges;
            
            // Before a handler exists there is no platform view. _virtualView is reset so the
            // retry from HandlerChanged passes the guard above.
            if ( view.Handler == null )
            {
                view.HandlerChanged += View_HandlerChanged;
                _virtualView = null;
                return;
            }
            
            _windowInsetsListener = new ApplyWindowInsetsListener( this );
            PlatformView.SetOnApplyWindowInsetsListener( _windowInsetsListener );
            PlatformView.LayoutChange += Container_LayoutChange;
        }

        private void DetachedFrom( View view )
        {
            view.HandlerChanged -= View_HandlerChanged;
            // The platform view is only unhooked if the view still has a handler at this point.
            if ( _virtualView?.Handler?.PlatformView is Android.Views.View platformView )
            {
                platformView.LayoutChange -= Container_LayoutChange;
                platformView.SetOnApplyWindowInsetsListener( null );
            }
            _windowInsetsListener?.Dispose();
            _windowInsetsListener = null;
            _virtualView = null;
        }

        private void View_HandlerChanged( object sender, EventArgs e )
        {
            AttachedTo( sender as View );
        }

        /// <summary>
        /// Changes under one unit are ignored. Setting padding triggers a layout change, which
        /// requests insets again, so this threshold ends that cycle.
        /// </summary>
        private bool HasInsetsChangedEnough( Thickness currentInsets, Thickness newInsets )
        {
            return Math.Abs( currentInsets.Left - newInsets.Left ) >= 1 ||
                   Math.Abs( currentInsets.Top - newInsets.Top ) >= 1 ||
                   Math.Abs( currentInsets.Right - newInsets.Right ) >= 1 ||
                   Math.Abs( currentInsets.Bottom - newInsets.Bottom ) >= 1;
        }

        #region ApplyWindowInsetsListener Class

        private class ApplyWindowInsetsListener : Java.Lang.Object, AApplyWindowInsetsListener
        {
            private SafeAreaPaddingBehavior _behavior;

            public ApplyWindowInsetsListener( SafeAreaPaddingBehavior behavior )
            {
                _behavior = behavior;
            }

            protected override void Dispose( bool disposing )
            {
                _behavior = null;
                base.Dispose( disposing );
            }

            public WindowInsets OnApplyWindowInsets( Android.Views.View v, WindowInsets insets )
            {
                try
                {
                    // Any exception is swallowed, and the insets are passed on unchanged so the
                    // platform inset dispatch keeps running.
                    insets = _behavior.ApplyWindowInsets( insets );
                }
                catch
                { }

                return insets;
            }
        }

        #endregion

        private WindowInsets ApplyWindowInsets( WindowInsets insets )
        {
            var parentLocation = new int[2];
            var window = PlatformView.Context.GetActivity().Window;
            // Hidden views are left unpadded until they are shown.
            if ( PlatformView.IsShown == false )
            {
                return insets;
            }

            PlatformView.GetLocationInWindow( parentLocation );
            float translationY = 0;
            float translationX = 0;
            // Translations of the view and all its ancestors are subtracted, so animated offsets
            // do not count as position.
            for ( Android.Views.View viewGroup = PlatformView; viewGroup != null; viewGroup = viewGroup.Parent as Android.Views.View )
            {
                translationY += viewGroup.TranslationY;
                translationX += viewGroup.TranslationX;
            }

            int positionX = parentLocation[0] - (int)translationX;
            int positionY = parentLocation[1] - (int)translationY;
            // Distances from the view's right and bottom edges to the window's edges, in pixels.
            int right = window.DecorView.Width - (positionX + PlatformView.Width);
            int bottom = window.DecorView.Height - (positionY + PlatformView.Height);
            // Root window insets are preferred when available, falling back to those passed in.
            var safeDistance = ( PlatformView.RootWindowInsets ?? insets ).GetMinimumSafeDistance();
            // Edges not selected keep the view's existing padding.
            var safeArea = ( _virtualView as IPaddingElement ).Padding;
            if ( _edges.HasFlag( SafeAreaEdge.Left ) )
            {
                // Padding is only the part of the inset the view actually overlaps, converted from
                // pixels. For example, a 100 px left inset with the view at x 40 on a 2x display
                // gives 30. A negative result becomes 0.
                safeArea.Left = Math.Max( 0, PlatformView.Context.FromPixels( safeDistance.Left - positionX ) );
            }

            if ( _edges.HasFlag( SafeAreaEdge.Top ) )
            {
                safeArea.Top = Math.Max( 0, PlatformView.Context.FromPixels( safeDistance.Top - positionY ) );
            }

            if ( _edges.HasFlag( SafeAreaEdge.Right ) )
            {
                safeArea.Right = Math.Max( 0, PlatformView.Context.FromPixels( safeDistance.Right - right ) );
            }

            if ( _edges.HasFlag( SafeAreaEdge.Bottom ) )
            {
                safeArea.Bottom = Math.Max( 0, PlatformView.Context.FromPixels( safeDistance.Bottom - bottom ) );
            }

            // Compared against the current padding so that small differences do not start another
            // layout pass.
            if ( HasInsetsChangedEnough( ( _virtualView as IPaddingElement ).Padding, safeArea ) )
            {
                // Only these two layout types have a settable Padding here. Other padding elements
                // are measured but left unchanged.
                if ( _virtualView is Microsoft.Maui.Controls.Layout layout )
                {
                    layout.Padding = safeArea;
                }
                else if ( _virtualView is Microsoft.Maui.Controls.Compatibility.Layout layoutCompat )
                {
                    layoutCompat.Padding = safeArea;
                }
            }

            return insets;
        }

        private void Container_LayoutChange( object sender, Android.Views.View.LayoutChangeEventArgs e )
        {
            // Any layout change (moving or resizing) recomputes the padding, because the overlap
            // with insets depends on position.
            PlatformView.RequestApplyInsets();
        }

        protected override void OnAttachedTo( View bindable )
        {
            AttachedTo( bindable );
            base.OnAttachedTo( bindable );
        }

        protected override void OnDetachingFrom( View bindable )
        {
            DetachedFrom( bindable );
            base.OnDetachingFrom( bindable );
        }
#endif
    }
}
