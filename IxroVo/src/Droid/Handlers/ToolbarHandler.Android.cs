/*
 * The stock toolbar handler is extended so the drawer toggle is hidden whenever the toolbar is
 * mapped or any of its properties change. A static request lets callers strip the toolbar's
 * default content insets, either at once or, if no toolbar exists yet, when the next one is
 * created. Because the toolbar reference and the pending flag are static, they are shared by every
 * instance of this handler.
 */
using Android.Views;
using Google.Android.Material.AppBar;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;


namespace IxroVo.Droid.Handlers
{
    public class ToolbarHandler : Microsoft.Maui.Handlers.ToolbarHandler
    {
        /// <summary>
        /// The mapper builds on the default Maui toolbar mapper and adds a "HideDrawerToggle" key,
        /// which turns the toggle off when it is mapped.
        /// </summary>
        public static IPropertyMapper<Toolbar, ToolbarHandler> ToolbarPropertyMapper =
            new PropertyMapper<Toolbar, ToolbarHandler>(Microsoft.Maui.Handlers.ToolbarHandler.Mapper)
            {
                ["HideDrawerToggle"] = (handler, element) =>
                {
                    HideDrawerToggle(element);
                }
            };

        /// <summary>
        /// The field holds the most recently created toolbar and is shared across handler
        /// instances, so RemoveDefaultInset affects only that toolbar.
        /// </summary>
        static MaterialToolbar _toolbar;
        static bool _removeDefaultInset;
        public ToolbarHandler() : base(ToolbarPropertyMapper)
        {
        }

        protected override void ConnectHandler(MaterialToolbar platformView)
        {
            base.ConnectHandler(platformView);

            if (VirtualView is Toolbar toolbar)
            {
                toolbar.PropertyChanged += Toolbar_PropertyChanged;
            }
        }

        void Toolbar_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every property change forces the toggle off again, so setting DrawerToggleVisible to
            // true is undone right away.
            HideDrawerToggle((Toolbar)sender);
        }

        protected override MaterialToolbar CreatePlatformElement()
        {
            var toolbar = base.CreatePlatformElement();
            _toolbar = toolbar;

            // A pending request from RemoveDefaultInset is applied once to this new toolbar, and
            // the flag is then reset.
            if (_removeDefaultInset)
            {
                RemoveDefaultInset();
                _removeDefaultInset = false;
            }

            return toolbar;
        }

        public static void RemoveDefaultInset()
        {
            if (_toolbar != null)
            {
                // With zero insets the content starts at the very edge, including when a
                // navigation icon is shown.
                _toolbar.ContentInsetStartWithNavigation = 0;
                _toolbar.SetContentInsetsAbsolute(0, 0);
            }
            else
            {
                // When no toolbar exists yet, the request is remembered and applied by
                // CreatePlatformElement.
                _removeDefaultInset = true;
            }
        }

        static void HideDrawerToggle(Toolbar toolbar)
        {
            if (toolbar is not null)
                toolbar.DrawerToggleVisible = false;
        }
    }
}
