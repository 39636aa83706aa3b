/*
 * Keeps a list cell's background in step with its selection. The cell's view and its original
 * background are recorded when the view is obtained. Each IsSelected change then swaps between the
 * cell's SelectedBackgroundColor and that saved background. The three fields describe only the
 * most recently obtained view.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroVo.Cms;
using View = Android.Views.View;

namespace IxroVo.Droid.Renderers
{
    public class ViewCellRenderer : Xamarin.Forms.Platform.Android.ViewCellRenderer
    {
        View cellCore;
        Drawable unselectedBackground;
        bool selected;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            cellCore = base.GetCellCore(item, convertView, parent, context);
            // A new or recycled view takes its selection flag from the list's selected item, and its
            // current background is kept so it can be restored later.
            selected = item.Parent is ListView listView && listView.SelectedItem != null && Equals(listView.SelectedItem, item.BindingContext);
            unselectedBackground = cellCore.Background;
            return cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            base.OnCellPropertyChanged(sender, args);

            if (args.PropertyName == "IsSelected")
            {
                // The flag is flipped rather than read from the cell, so it stays right only if it
                // started correct and every IsSelected change alternates.
                selected = !selected;
                if (selected)
                {
                    // The cast requires the sender to be a Cms.ViewCell, which carries
                    // SelectedBackgroundColor.
                    var cell = (Cms.ViewCell)sender;
                    cellCore.SetBackgroundColor(cell.SelectedBackgroundColor.ToAndroid());
                }
                else
                    cellCore.SetBackground(unselectedBackground);
            }
        }
    }
}
