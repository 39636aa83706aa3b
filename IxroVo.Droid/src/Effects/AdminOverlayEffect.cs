/*
 * Android effect that turns a two-finger long press, found in the touch events passed to
 * OnTouchEvent, into a run of the command held by the matching cross-platform AdminOverlayEffect,
 * with the page as parameter.
 */
using Android.Views;
using IxroVo.UI.Effects;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace IxroVo.Droid.Effects
{
    public class AdminOverlayEffect : PlatformEffect
    {
        private TwoFingerLongPressDetector _gestureDetector;
        
        protected override void OnAttached()
        {
            var view = Control ?? Container;

            // Passes the screen density and OnGesture to the detector as its callback.
            _gestureDetector = new TwoFingerLongPressDetector( view.Resources.DisplayMetrics.Density, OnGesture );
        }

        protected override void OnDetached()
        {
            _gestureDetector = null;
        }

        public void OnTouchEvent( MotionEvent e )
        {
            _gestureDetector?.HandleEvent( e );
        }

        private void OnGesture()
        {
            var effect = ( IxroVo.UI.Effects.AdminOverlayEffect ) Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.AdminOverlayEffect );

            var command = effect.Command;

            if ( command != null )
            {
                // The command runs only when the effect sits on a Page and CanExecute accepts that
                // page.
                if ( Element is Page page && command.CanExecute( page ) )
                {
                    command.Execute( page );
                }
            }
        }
    }
}
