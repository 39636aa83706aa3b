/*
 * Removes the native entry's default background and padding when the renderer first receives an
 * element, so the text field has no platform border or inset.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using App = Xamarin.Forms.Application;

namespace IxroVo.Droid.Renderers
{
    public class BorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessEntryRenderer( Context context ) : base( context ) { }

        protected override void OnElementChanged( ElementChangedEventArgs<Entry> e )
        {
            base.OnElementChanged( e );

            // A null OldElement means no element was attached before, so this setup runs on first
            // attach.
            if ( e.OldElement == null )
            {
                Control.Background = null;
                Control.SetPadding( 0, 0, 0, 0 );
            }
        }
    }
}
