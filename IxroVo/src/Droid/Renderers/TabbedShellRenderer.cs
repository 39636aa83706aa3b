/*
 * Renders the app's TabbedShell on Android. Reselecting the current tab calls the shell's
 * ReloadCurrentTab, and a bottom-bar item is selected only if the shell's ShouldSwitchToTabAtIndex
 * agrees. The tab view comes from private fields of TabbedPageRenderer, read by reflection: the
 * bottom navigation view for bottom toolbar placement, otherwise the tab layout. Listeners are
 * added in OnAttachedToWindow and removed in OnDetachedFromWindow. The renderer also keeps the
 * nearest RootContentLayout ancestor's NavigationBarHidden matched to the visible page whenever
 * the element, the current page or the window attachment changes.
 */
using System;
using System.Linq;
using System.Reflection;

using Android.Content;
using Android.Views;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;
using IxroVo.Droid.Widgets;
using IxroVo.Droid.Renderers;
using ComponentModel = System.ComponentModel;
using TabbedPage = Microsoft.Maui.Controls.TabbedPage;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;

[assembly: Microsoft.Maui.Controls.ExportRenderer( typeof( IxroVo.UI.Shells.TabbedShell ), typeof( TabbedShellRenderer ) )]
namespace IxroVo.Droid.Renderers
{
    public class TabbedShellRenderer : TabbedPageRenderer,
        BottomNavigationView.IOnNavigationItemReselectedListener,
        NavigationBarView.IOnItemReselectedListener,
        NavigationBarView.IOnItemSelectedListener
    {
        /// <summary>
        /// Read by reflection on every access; only the top-placement branches use it.
        /// </summary>
        protected TabLayout BaseTabLayout =>
            ( TabLayout ) typeof( TabbedPageRenderer )
                .GetField( "_tabLayout", BindingFlags.NonPublic | BindingFlags.Instance )
                .GetValue( this );

        /// <summary>
        /// Read by reflection on every access; only the bottom-placement branches use it.
        /// </summary>
        protected BottomNavigationView BaseBottomNavigationView =>
            ( BottomNavigationView ) typeof( TabbedPageRenderer )
                .GetField( "_bottomNavigationView", BindingFlags.NonPublic | BindingFlags.Instance )
                .GetValue( this );

        /// <summary>
        /// Searches only members declared on the direct base of the runtime type; Single throws
        /// unless exactly one method has this name.
        /// </summary>
        protected MethodInfo BaseOnNavigationItemSelected =>
            GetType().BaseType.GetMethods( BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where( a => a.Name == "OnNavigationItemSelected" ).Single();
        
        /// <summary>
        /// Held so that detach removes the same instance attach added; it is null while detached or
        /// with bottom placement.
        /// </summary>
        private TabSelectedListener _tabSelectedListener;
        public TabbedShellRenderer( Context context ) : base( context )
        {
        }
        
        private class TabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
        {
            private readonly TabbedShellRenderer _renderer;

            public TabSelectedListener( TabbedShellRenderer renderer )
            {
                _renderer = renderer;
            }
            
            /// <summary>
            /// Fires when the user taps the tab that is already selected.
            /// </summary>
            void TabLayout.IOnTabSelectedListener.OnTabReselected( global::Google.Android.Material.Tabs.TabLayout.Tab tab )
            {
                ( ( IxroVo.UI.Shells.TabbedShell ) _renderer.Element ).ReloadCurrentTab();
            }

            void TabLayout.IOnTabSelectedListener.OnTabSelected( global::Google.Android.Material.Tabs.TabLayout.Tab tab )
            {
            }

            void TabLayout.IOnTabSelectedListener.OnTabUnselected( global::Google.Android.Material.Tabs.TabLayout.Tab tab )
            {
            }
        }
        
        protected override void OnElementChanged( ElementChangedEventArgs<TabbedPage> e )
        {
            base.OnElementChanged( e );

            // When the element is cleared, NewElement is null and there is no page to inspect.
            if ( e.NewElement != null )
            {
                UpdateFullscreenRequest();
            }
        }

        protected override void OnElementPropertyChanged( object sender, ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if ( e.PropertyName == "CurrentPage" )
            {
                UpdateFullscreenRequest();
            }
        }
        
        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // The same placement test is repeated on detach, so each branch undoes its own
            // registration.
            if ( Element.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom )
            {
                BaseBottomNavigationView.SetOnNavigationItemReselectedListener( this );
            }
            else
            {
                _tabSelectedListener = new TabSelectedListener( this );
                BaseTabLayout.AddOnTabSelectedListener( _tabSelectedListener );
            }

            // Repeated here because an earlier call made while detached finds no parents to walk.
            UpdateFullscreenRequest();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if ( Element.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom )
            {
                BaseBottomNavigationView.SetOnNavigationItemReselectedListener( null );
            }
            else
            {
                BaseTabLayout.RemoveOnTabSelectedListener( _tabSelectedListener );
                _tabSelectedListener = null;
            }
        }
        
        /// <summary>
        /// Example: if CurrentPage is a NavigationPage whose top page has HasNavigationBar false,
        /// element becomes that top page and NavigationBarHidden is set to true.
        /// </summary>
        private void UpdateFullscreenRequest()
        {
            // Grab the element, and if this current page
            // is a NavigationPage, grab the sub-element.
            var element = Element.CurrentPage;
            if ( element is NavigationPage nav )
            {
                element = nav.CurrentPage;
            }

            //
            // Go up the view tree until we find the RootContentLayout.
            //
            IViewParent viewParent = this;
            // Walks up from this view and stops at the first RootContentLayout; if there is none,
            // nothing changes.
            while ( viewParent != null )
            {
                if ( viewParent is Widgets.RootContentLayout root )
                {
                    root.NavigationBarHidden = !NavigationPage.GetHasNavigationBar( element );
                    return;
                }

                viewParent = viewParent.Parent;
            }
        }

        /// <summary>
        /// This is the reselection path for bottom placement; top placement goes through
        /// TabSelectedListener instead.
        /// </summary>
        public void OnNavigationItemReselected( IMenuItem item )
        {
            ( ( IxroVo.UI.Shells.TabbedShell ) Element ).ReloadCurrentTab();
        }

        bool NavigationBarView.IOnItemSelectedListener.OnNavigationItemSelected( IMenuItem menuItem )
        {
            // ItemId is passed as the tab index.
            bool pagesChanged = ( ( IxroVo.UI.Shells.TabbedShell ) Element ).ShouldSwitchToTabAtIndex( menuItem.ItemId );

            // Because && short-circuits, the base handler runs only when the shell allows the
            // switch; returning false tells Android not to select the item.
            return pagesChanged && ( bool ) BaseOnNavigationItemSelected.Invoke( this, new[] { menuItem } );
        }
    }
}
