using System.Reflection;

using Android.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using Java.Lang;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Handlers;

using IxroVo.UI.Shells;

using static Android.Views.View;
using static Google.Android.Material.BottomNavigation.BottomNavigationView;
using static Google.Android.Material.Navigation.NavigationBarView;
using static Google.Android.Material.Tabs.TabLayout;

using Specific = Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace IxroVo.Handlers
{
    public class TabbedShellHandler : TabbedViewHandler
    {
        #region Properties

        private TabSelectedListener _tabSelectedListener;

        /// <summary>
        /// Gets the internal tabbed page manager of the tabbed page.
        /// </summary>
        /// <value>
        /// The internal tabbed page manager of the tabbed page.
        /// </value>
        protected object TabbedPageManager => VirtualView.GetType().BaseType.GetField( "_tabbedPageManager", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( VirtualView );

        /// <summary>
        /// Gets the bottom navigation view held by the tabbed page manager.
        /// </summary>
        /// <value>
        /// The bottom navigation view held by the tabbed page manager.
        /// </value>
        protected BottomNavigationView BottomNavigationView => TabbedPageManager.GetType().GetProperty( "BottomNavigationView", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( TabbedPageManager ) as BottomNavigationView;

        /// <summary>
        /// Gets the tab layout held by the tabbed page manager.
        /// </summary>
        /// <value>
        /// The tab layout held by the tabbed page manager.
        /// </value>
        protected TabLayout TabLayout => TabbedPageManager.GetType().GetProperty( "TabLayout", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( TabbedPageManager ) as TabLayout;

        /// <summary>
        /// Gets the TabbedShell that instantiated this handler.
        /// </summary>
        public TabbedShell TabbedShell => VirtualView as TabbedShell;

        #endregion

        #region TabbedViewHandler

        /// <summary>
        /// Called when the control is connected to the native host.
        /// </summary>
        /// <param name="platformView">The host of the control.</param>
        protected override void ConnectHandler( Android.Views.View platformView )
        {
            // Listeners are attached when the view joins the window, since the tab views are read
            // from the tabbed page manager only at that point.
            platformView.ViewAttachedToWindow += PlatformView_ViewAttachedToWindow;
            platformView.ViewDetachedFromWindow += PlatformView_ViewDetachedFromWindow;

            base.ConnectHandler( platformView );
        }

        /// <summary>
        /// Called when the control needs to be disconnected from the native control.
        /// </summary>
        /// <param name="platformView">The host of the control.</param>
        protected override void DisconnectHandler( Android.Views.View platformView )
        {
            platformView.ViewAttachedToWindow -= PlatformView_ViewAttachedToWindow;
            platformView.ViewDetachedFromWindow -= PlatformView_ViewDetachedFromWindow;

            base.DisconnectHandler( platformView );
        }

        /// <summary>
        /// Called after our platform view has finished attaching to the parent.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The arguements that describe the event.</param>
        private void PlatformView_ViewAttachedToWindow( object sender, ViewAttachedToWindowEventArgs e )
        {
            // Bottom placement uses the navigation view's reselect listener; top placement uses
            // the tab layout, so only one listener is active at a time.
            if ( TabbedShell.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom )
            {
                // The listener holds the handler weakly, so it does not keep the handler alive
                // after disconnect.
                BottomNavigationView.SetOnNavigationItemReselectedListener( new NavigationItemReselectedListener( this ) );

                return;
            }

            // The listener is kept in a field so the same instance can be removed on detach.
            _tabSelectedListener = new TabSelectedListener( this );
            TabLayout.AddOnTabSelectedListener( _tabSelectedListener );
        }

        /// <summary>
        /// Called after our platform view starts detaching from it's parent.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The arguements that describe the event.</param>
        private void PlatformView_ViewDetachedFromWindow( object sender, ViewDetachedFromWindowEventArgs e )
        {
            // Placement is read again here, so if it changed while attached, the listener that
            // gets removed may not be the one that was added.
            if ( TabbedShell.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom )
            {
                // Passing null clears the reselect listener set on attach.
                BottomNavigationView.SetOnNavigationItemReselectedListener( null );

                return;
            }

            TabLayout.RemoveOnTabSelectedListener( _tabSelectedListener );
            // Cleared so the handler reference held by the listener is dropped.
            _tabSelectedListener = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the height of the bottom navigation view instance that holds the tabs.
        /// </summary>
        /// <returns>An integer representing the height in pixels.</returns>
        public int GetBottomNavigationViewHeight()
        {
            // Only valid with bottom placement; otherwise the reflected view may be null and this
            // throws.
            return BottomNavigationView.Height;
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// A listener for capturing the reselection of an icon on the bottom navigation view.
        /// </summary>
        private class NavigationItemReselectedListener : Java.Lang.Object, IOnNavigationItemReselectedListener
        {
            /// <summary>
            /// The associated <see cref="TabbedShellHandler"/> instance that created this listener.
            /// </summary>
            private readonly WeakReference<TabbedShellHandler> _tabbedShellHandler;

            /// <summary>
            /// Initializes a new instance of the <see cref="NavigationItemReselectedListener"/> class.
            /// </summary>
            /// <param name="tabbedShellHandler">The <see cref="TabbedShellHandler"/> instance that created this listener.</param>
            public NavigationItemReselectedListener( TabbedShellHandler tabbedShellHandler )
            {
                _tabbedShellHandler = new WeakReference<TabbedShellHandler>( tabbedShellHandler );
            }

            /// <summary>
            /// Called when the reselection has finished.
            /// </summary>
            /// <param name="p0">The item that was reselected.</param>
            public void OnNavigationItemReselected( IMenuItem p0 )
            {
                // If the handler has been collected, the reselect is ignored.
                if ( _tabbedShellHandler.TryGetTarget( out var handler ) )
                {
                    handler.TabbedShell.ReloadCurrentTab();
                }
            }
        }

        /// <summary>
        /// A listener for capturing the reselction of a tab when Toolbar placement set to top.
        /// </summary>
        private class TabSelectedListener : Java.Lang.Object, IOnTabSelectedListener
        {
            /// <summary>
            /// The associated <see cref="TabbedShellHandler"/> instance that created this listener.
            /// </summary>
            private readonly TabbedShellHandler _handler;

            /// <summary>
            /// Initializes a new instance of the <see cref="TabSelectedListener"/> class.
            /// </summary>
            /// <param name="handler">The <see cref="TabbedShellHandler"/> instance that created this listener.</param>
            public TabSelectedListener( TabbedShellHandler handler )
            {
                _handler = handler;
            }

            /// <summary>
            /// Called when the time is reselected.
            /// </summary>
            /// <param name="tab">The tab that was reselected.</param>
            void IOnTabSelectedListener.OnTabReselected( Tab tab )
            {
                // Holds the handler strongly; it is removed in the detach handler, which ends that
                // reference.
                _handler.TabbedShell.ReloadCurrentTab();
            }

            /// <summary>
            /// Called when the tab has been selected.
            /// </summary>
            /// <param name="tab">The tab that was selected.</param>
            void IOnTabSelectedListener.OnTabSelected( Tab tab )
            {
            }

            /// <summary>
            /// Called when the tab has been unselected.
            /// </summary>
            /// <param name="tab">The tab that was unselected.</param>
            void IOnTabSelectedListener.OnTabUnselected( Tab tab )
            {
            }
        }

        #endregion
    }
}
