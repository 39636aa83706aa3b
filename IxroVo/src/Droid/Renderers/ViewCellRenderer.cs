/*
 * Shows a cell's SelectedBackgroundColor while it is selected and puts back its original
 * background when selection clears. GetCellCore records the view, its background and the starting
 * selection state in fields that OnCellPropertyChanged later reads.
 */
using System.ComponentModel;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using static Microsoft.Maui.Controls.Platform.PlatformConfigurationExtensions;
using static Microsoft.Maui.Controls.Platform.ViewExtensions;

using VCR = Microsoft.Maui.Controls.Handlers.Compatibility.ViewCellRenderer;
using View = Android.Views.View;

[assembly: ExportRenderer( typeof( IxroVo.Cms.ViewCell ), typeof( IxroVo.Droid.Renderers.ViewCellRenderer ) )]

namespace IxroVo.Droid.Renderers
{
    public class ViewCellRenderer : VCR
    {
        /// <summary>
        /// This is the view from the most recent GetCellCore call, so only one cell view is tracked
        /// at a time.
        /// </summary>
        View cellCore;
        Drawable unselectedBackground;
        bool selected;

        /// <summary>
        /// Remembers the cell's own background so it can be put back when selection clears;
        /// recycling a view takes the local selection flag from the list's selected item.
        /// </summary>
        protected override View GetCellCore( Cell item, View convertView, ViewGroup parent, Context context )
        {
            cellCore = base.GetCellCore( item, convertView, parent, context );
            // True only when the parent is a ListView whose SelectedItem equals the cell's
            // BindingContext.
            selected = item.Parent is ListView listView && listView.SelectedItem != null && Equals( listView.SelectedItem, item.BindingContext );
            unselectedBackground = cellCore.Background;

            return cellCore;
        }

        protected override void OnCellPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
            base.OnCellPropertyChanged( sender, args );
            if ( args.PropertyName == "IsSelected" )
            {
                // The flag is toggled, not read. Starting from false, the first IsSelected change
                // paints the selected colour and the second restores the saved background.
                selected = !selected;
                if ( selected )
                {
                    // The cast requires sender to be the app's ViewCell, the type this renderer is
                    // exported for.
                    var viewCell = ( IxroVo.Cms.ViewCell ) sender;
                    cellCore.SetBackgroundColor( viewCell.SelectedBackgroundColor.ToAndroid() );
                }
                else
                {
                    cellCore.SetBackground( unselectedBackground );
                }
            }
        }
    }
}
