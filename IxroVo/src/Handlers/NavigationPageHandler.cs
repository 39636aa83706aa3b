/*
 * Extends the Android navigation handler so a NavigationPage keeps two platform details in step:
 * whether the nearest enclosing RootContentLayout hides its navigation bar, and the toolbar
 * colors. ConnectHandler subscribes to the platform view's window attach and the page's property
 * changes, and DisconnectHandler removes the same two subscriptions. Attaching or a CurrentPage
 * change recomputes the bar flag, while BarBackgroundColor or BarTextColor changes reapply colors
 * to the MaterialToolbar.
 */
using System.ComponentModel;

using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;

using AndroidX.AppCompat.Widget;

using Google.Android.Material.AppBar;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Handlers;

using IxroVo.Droid.Widgets;

namespace IxroVo.Handlers
{
    public class NavigationPageHandler : NavigationViewHandler
    {
        /// <summary>
        /// An as-cast, so this is null when VirtualView is not a NavigationPage, and ConnectHandler
        /// would then throw when it subscribes.
        /// </summary>
        protected NavigationPage NavigationPage => VirtualView as NavigationPage;

        protected override void ConnectHandler( Android.Views.View platformView )
        {
            platformView.ViewAttachedToWindow += PlatformView_ViewAttachedToWindow;

            NavigationPage.PropertyChanged += NavigationPage_PropertyChanged;

            base.ConnectHandler( platformView );
        }

        /// <summary>
        /// Must remove exactly what ConnectHandler added, since the page's event keeps a reference
        /// to this handler.
        /// </summary>
        protected override void DisconnectHandler( Android.Views.View platformView )
        {
            platformView.ViewAttachedToWindow -= PlatformView_ViewAttachedToWindow;
            
            NavigationPage.PropertyChanged -= NavigationPage_PropertyChanged;

            base.DisconnectHandler( platformView );
        }

        private void NavigationPage_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            if ( e.PropertyName == nameof( NavigationPage.CurrentPage ) )
            {
                UpdateFullscreenRequest();
            }
            else if ( e.PropertyName == nameof( NavigationPage.BarBackgroundColor ) || e.PropertyName == nameof( NavigationPage.BarTextColor ) )
            {
                ForceToolbarColorUpdate();
            }
        }

        /// <summary>
        /// The parent walk in UpdateFullscreenRequest can only reach the layout once the view is in
        /// the window hierarchy.
        /// </summary>
        private void PlatformView_ViewAttachedToWindow( object sender, Android.Views.View.ViewAttachedToWindowEventArgs e )
        {
            UpdateFullscreenRequest();
        }

        private void ForceToolbarColorUpdate()
        {
            // Colors are pushed only when the window exposes a toolbar backed by a MaterialToolbar
            // handler; otherwise nothing happens.
            if ( NavigationPage.Window is IToolbarElement window && window.Toolbar.Handler is ElementHandler<IToolbar, MaterialToolbar> toolbarHandler )
            {
                var toolbar = toolbarHandler.PlatformView;

                if ( toolbar != null )
                {
                    if ( NavigationPage.BarBackgroundColor != null )
                    {
                        // A null color leaves the toolbar's current value in place.
                        toolbar.BackgroundTintList = ColorStateList.ValueOf( NavigationPage.BarBackgroundColor.ToAndroid() );
                    }

                    if ( NavigationPage.BarTextColor != null )
                    {
                        toolbar.SetTitleTextColor( NavigationPage.BarTextColor.ToAndroid() );
                    }
                }
            }
        }

        private void UpdateFullscreenRequest()
        {
            // If we are visible but not the current page, ignore the event to prevent overwriting the parent TabbedPage's value.
            if ( VirtualView.Parent is TabbedPage tabbedPage && tabbedPage.CurrentPage != VirtualView )
            {
                return;
            }

            // Walk through all of the platform views to find our custom layout.
            var parent = PlatformView as IViewParent;
            // Climbs from this view to the root; if no RootContentLayout is found, nothing
            // changes.
            while ( parent != null )
            {
                // For a cover-sheet page every layout fails this test, so the walk reaches the
                // root without any update.
                if ( parent is RootContentLayout rockLayout && !NavigationPage.CurrentPage.IsInCoverSheet() )
                {
                    // For example, HasNavigationBar false sets NavigationBarHidden true; break
                    // keeps ancestors further up unchanged.
                    rockLayout.NavigationBarHidden = !NavigationPage.GetHasNavigationBar( NavigationPage.CurrentPage );
                    break;
                }

                parent = parent.Parent;
            }
        }
    }
}
