/*
 * Strips the native date picker's default background, its margins and its padding so the control
 * sits with no platform decoration or spacing. This runs only when no element was attached before.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using App = Xamarin.Forms.Application;
using Android.Views;
using IxroVo.Droid;
using IxroVo.UI.Views;

namespace IxroVo.Droid.Renderers
{
    public class BorderlessDatePickerRenderer : DatePickerRenderer
    {
        public BorderlessDatePickerRenderer( Context context ) : base( context ) { }

        protected override void OnElementChanged( ElementChangedEventArgs<DatePicker> e )
        {
            base.OnElementChanged( e );

            if ( e.OldElement == null )
            {
                Control.Background = null;

                // One margin-free layout params object goes to both the renderer and its native
                // control, and padding is zeroed on both, so neither layer adds space.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams( Control.LayoutParameters );
                layoutParams.SetMargins( 0, 0, 0, 0 );
                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;

                Control.SetPadding( 0, 0, 0, 0 );
                SetPadding( 0, 0, 0, 0 );
            }
        }
    }
}
