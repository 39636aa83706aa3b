/*
 * Extends the tabbed page renderer so that tapping the tab already selected reloads it, a tab
 * switch can be refused, and the root layout learns whether the visible page wants full screen.
 * The base renderer's private tab layout, bottom navigation view and selection handler are reached
 * by name through reflection. Listeners are attached in OnAttachedToWindow and removed in
 * OnDetachedFromWindow. Toolbar placement decides whether they go on the bottom navigation view or
 * on the top tab layout. The full-screen flag is recomputed on element change, on current-page
 * change and on attach.
 */
using System.Linq;
using Android.Views;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Tabs;
using IxroVo.UI.Shells;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using IxroVo.Droid.Widgets;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace IxroVo.Droid.Renderers
{
    public class TabbedShellRenderer: TabbedPageRenderer, Google.Android.Material.Navigation.NavigationBarView.IOnItemReselectedListener, Google.Android.Material.BottomNavigation.BottomNavigationView.IOnNavigationItemReselectedListener, Google.Android.Material.Navigation.NavigationBarView.IOnItemSelectedListener
    {
        TabSelectedListener? _tabSelectedListener;
        /// <summary>
        /// The field is read through reflection on every access, which relies on the base class
        /// having a private instance field with exactly this name.
        /// </summary>
        protected TabLayout BaseTabLayout => (TabLayout)typeof(TabbedPageRenderer).GetField("_tabLayout", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
        protected BottomNavigationView BaseBottomNavigationView => (BottomNavigationView)typeof(TabbedPageRenderer).GetField("_bottomNavigationView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
        /// <summary>
        /// Single throws unless exactly one method with this name is declared on that type, so a
        /// second overload would break the lookup.
        /// </summary>
        protected System.Reflection.MethodInfo BaseOnNavigationItemSelected => base.GetType().BaseType.GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly).Where(method => method.Name == "OnNavigationItemSelected").Single();

        public TabbedShellRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                UpdateFullscreenRequest();
            }
        }
        protected override void OnElementPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "CurrentPage")
            {
                UpdateFullscreenRequest();
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Placement is read again on detach, so the same branch there removes what this branch
            // added.
            if (Element.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom)
            {
                BaseBottomNavigationView.SetOnNavigationItemReselectedListener(this);
            }
            else
            {
                // The listener is kept in a field so that OnDetachedFromWindow can remove this
                // exact instance.
                _tabSelectedListener = new TabSelectedListener(this);
                BaseTabLayout.AddOnTabSelectedListener(_tabSelectedListener);
            }
            // This is repeated here because the parent chain that leads to RootContentLayout may
            // only be complete once the view is attached.
            UpdateFullscreenRequest();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (Element.OnThisPlatform().GetToolbarPlacement() == ToolbarPlacement.Bottom)
            {
                BaseBottomNavigationView.SetOnNavigationItemReselectedListener(null);
            }
            else
            {
                BaseTabLayout.RemoveOnTabSelectedListener(_tabSelectedListener);
                _tabSelectedListener = null;
            }
        }

        void UpdateFullscreenRequest()
        {
            var currentPage = Element.CurrentPage;

            // If we're dealing with a tab that has its own navigation stack, keep track of the topmost one on that stack
            if (currentPage is NavigationPage navigationPage)
                currentPage = navigationPage.CurrentPage;

            // Keep requesting fullscreen until we find the root layout
            for (var parent = (IViewParent?)this; parent != null; parent = parent.Parent)
            {
                if (parent is RootContentLayout layout)
                {
                    // For example, a tab holding a NavigationPage whose top page sets
                    // HasNavigationBar to false sets PageWantsFullscreen to true. If no
                    // RootContentLayout is among the ancestors, nothing changes.
                    layout.PageWantsFullscreen = !NavigationPage.GetHasNavigationBar(currentPage);
                    break;
                }
            }
        }

        /// <summary>
        /// The bottom navigation view calls this when the selected item is tapped again, and the
        /// tab is reloaded instead of being left as it is.
        /// </summary>
        public void OnNavigationItemReselected(IMenuItem item)
        {
            ((TabbedShell)Element).ReloadCurrentTab();
        }

        bool Google.Android.Material.Navigation.NavigationBarView.IOnItemSelectedListener.OnNavigationItemSelected(IMenuItem menuItem)
        {
            // The shell is asked first, with the menu item's ItemId used as the tab index. When
            // the shell refuses, the base handler never runs, and returning false leaves the
            // current item selected.
            return ((TabbedShell)Element).ShouldSwitchToTabAtIndex(menuItem.ItemId) && (bool)BaseOnNavigationItemSelected.Invoke(this, new[] {menuItem});
        }

        /// <summary>
        /// This adapter gives the top tab layout the Java-object listener it requires, and it acts
        /// only on reselection.
        /// </summary>
        class TabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
        {
            readonly TabbedShellRenderer _renderer;

            public TabSelectedListener(TabbedShellRenderer renderer)
            {
                _renderer = renderer;
            }

            void TabLayout.IOnTabSelectedListener.OnTabReselected(TabLayout.Tab tab)
            {
                ((TabbedShell)_renderer.Element).ReloadCurrentTab();
            }

            void TabLayout.IOnTabSelectedListener.OnTabSelected(TabLayout.Tab tab)
            {
                // We don't need this event. We're not canceling the tab selection
            }

            void TabLayout.IOnTabSelectedListener.OnTabUnselected(TabLayout.Tab tab)
            {
                // We don't need this event. We're not canceling the tab selection
            }
        }

    }
}
