using System;

using Android.Views;

using AndroidX.AppCompat.View.Menu;

namespace IxroVo.Droid.ContextMenu
{
    /// <summary>
    /// Event arguments for a submenu item that was selected. It contains
    /// the View the submenu was built from as well as the builder that
    /// created the submenu.
    /// </summary>
    class SubMenuSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Stores both values as given. Neither one is checked for null.
        /// </summary>
        public SubMenuSelectedEventArgs(View view, SubMenuBuilder builder)
        {
            View = view;
            Builder = builder;
        }

        public View View { get; }

        public SubMenuBuilder Builder { get; }
    }
}
