/*
 * Android effects for two jobs. PlatformContextMenuEffect shows a popup menu on long click, built
 * from the items the shared ContextMenuEffect reports for the element, and runs the chosen item.
 * FocusEffect hands the element to the shared FocusEffect so it can take focus, but only when the
 * element is on the current page.
 */
using Android.Views;
using Android.Widget;
using IxroVo.Cms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ContextMenuEffect = IxroVo.Cms.ContextMenuEffect;

namespace IxroVo.Droid.Effects
{
    public class PlatformContextMenuEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected Android.Views.View View => Control ?? Container;

        class ClickListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
        {
            readonly List<ContextMenuItem> items;

            public ClickListener( List<ContextMenuItem> items )
            {
                this.items = items;
            }

            public bool OnMenuItemClick( IMenuItem menuItem )
            {
                // Menu item IDs are the list indices set in View_LongClick, so ItemId 2 maps back
                // to items[2].
                var item = items[menuItem.ItemId];
                ContextMenuEffect.ExecuteMenuItem( item );

                // Returning true marks the click as consumed.
                return true;
            }
        }

        protected override void OnAttached()
        {
            if ( View != null )
            {
                // Subscribed here and removed in OnDetached with the same handler, so a detached
                // view keeps no reference to this effect.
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

        private void View_LongClick( object sender, Android.Views.View.LongClickEventArgs e )
        {
            var popupMenu = new PopupMenu( View.Context, View );

            // Items are read anew on every long click, so changes to the element's menu show up
            // the next time it opens.
            var items = ContextMenuEffect.GetItems( Element ).ToList();

            for ( int i = 0; i < items.Count; i++)
            {
                // Uses group 0, with id and order both set to the index, so the menu keeps the
                // list order.
                popupMenu.Menu.Add( 0, i, i, items[i].Title );
            }

            popupMenu.SetOnMenuItemClickListener( new ClickListener( items ) );
            popupMenu.Show();
        }
    }

    public class FocusEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            var element = Element as VisualElement;

            /*
             * The FocusChangeListener was attempting to set
             * the focused element when a page was still attached to its parent,
             * causing a issue. This fix prevents that scenario.
            */
            if ( element.ClosestAncestor<ContentPage>() != AppState.Current.GetCurrentPage() )
            {
                return;
            }

            if ( element == null )
            {
                return;
            }

            var effect = Element?.Effects?.FirstOrDefault( e => e is IxroVo.Cms.FocusEffect ) as IxroVo.Cms.FocusEffect;

            // The shared effect gets the element before it is told that focus is attached.
            effect.FocusElement = element;
            effect.OnFocusAttached();
        }

        protected override void OnDetached()
        {
            var effect = Element?.Effects?.FirstOrDefault( e => e is IxroVo.Cms.FocusEffect ) as IxroVo.Cms.FocusEffect;

            effect?.OnFocusDetached();
        }
    }
}
