/*
 * Shows a native popup menu when the view is long-pressed. The menu is built from
 * ContextMenuEffect.GetItems for the element. The chosen entry is passed to
 * ContextMenuEffect.ExecuteMenuItem. The long-click handler is hooked on attach and unhooked on
 * detach.
 */
using Android.Widget;
using Microsoft.Maui.Controls.Platform;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using AView = Android.Views.View;
using IxroVo.Cms;

namespace IxroVo.Droid.Effects
{
    public class PlatformContextMenuEffect : PlatformEffect
    {
        protected AView View => Control ?? Container;

        protected override void OnAttached()
        {
            if ( View != null )
            {
                View.LongClick += View_LongClick;
            }
        }

        protected override void OnDetached()
        {
            if ( View != null )
            {
                View.LongClick -= View_LongClick;
            }
        }

        private void View_LongClick( object sender, AView.LongClickEventArgs e )
        {
            var popup = new PopupMenu( View.Context, View );

            // Items are fetched on every long press, so the popup reflects the element's items at
            // that moment.
            var items = ContextMenuEffect.GetItems( Element ).ToList();

            // Add the items.
            for ( int i = 0; i < items.Count; i++ )
            {
                // Each item's id and order are its index in the list, which ClickListener uses to
                // find the item again.
                popup.Menu.Add( 0, i, i, items[i].Title );
            }

            popup.SetOnMenuItemClickListener( new ClickListener( items ) );

            popup.Show();
        }

        /// <summary>
        /// Holds the list built for this popup, so ids stay matched to items even if the element's
        /// items change later.
        /// </summary>
        private class ClickListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
        {
            private readonly List<ContextMenuItem> _items;

            public ClickListener( List<ContextMenuItem> items )
            {
                _items = items;
            }

            public bool OnMenuItemClick( IMenuItem menuItem )
            {
                ContextMenuEffect.ExecuteMenuItem( _items[menuItem.ItemId] );

                // Returning true marks the click as handled.
                return true;
            }
        }
    }
}
