/*
 * Android side of an effect that watches touches for a two-finger long press and, when one is
 * detected, runs the shared effect's command with the page. OnAttached builds the detector and
 * hands this instance to the shared effect. Touches arrive through InvokePlatformTouchEvent. After
 * OnDetached the detector is null, so touches are ignored.
 */
using Android.Views;
using Microsoft.Maui.Controls.Platform;
using IxroVo.UI.Effects;
using System.Linq;

namespace IxroVo.Droid.Effects
{
    public class AdminOverlayEffect : PlatformEffect, ITouchEffect
    {
        private TwoFingerLongPressDetector _gestureDetector;

        protected override void OnAttached()
        {
            var view = Control ?? Container;

            // The detector gets the display density and OnGesture as its callback.
            _gestureDetector = new TwoFingerLongPressDetector( view.Resources.DisplayMetrics.Density, OnGesture );

            var effect = Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.AdminOverlayEffect ) as IxroVo.UI.Effects.AdminOverlayEffect;
            // Assumes the element carries the shared effect; otherwise the cast yields null.
            effect.PlatformEffect = this;
        }

        protected override void OnDetached()
        {
            _gestureDetector = null;
        }

        public void OnTouchEvent( MotionEvent e )
        {
            _gestureDetector?.HandleEvent( e );
        }

        void OnGesture()
        {
            var effect = Element.Effects.FirstOrDefault( e => e is IxroVo.UI.Effects.AdminOverlayEffect ) as IxroVo.UI.Effects.AdminOverlayEffect;

            if ( effect.Command != null )
            {
                // The command runs only when the element is a Page and CanExecute accepts it.
                if ( Element is Microsoft.Maui.Controls.Page page && effect.Command.CanExecute( page ) )
                {
                    effect.Command.Execute( page );
                }
            }
        }

        public void InvokePlatformTouchEvent( object args )
        {
            if ( args is MotionEvent motionEvent )
            {
                OnTouchEvent( motionEvent );
            }
        }
    }
}
