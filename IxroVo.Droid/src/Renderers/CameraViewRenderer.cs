/*
 * Hosts a CameraDetectorWidget as the native control of a CameraView. Each list of codes the
 * widget reports is passed back to the Forms element.
 */
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using IxroVo.Droid.Widgets;
using System.Collections.Generic;
using IxroVo.UI.Views;

namespace IxroVo.Droid.Renderers
{
    public class CameraViewRenderer : ViewRenderer<CameraView, CameraDetectorWidget>
    {
        #region Constructor

        public CameraViewRenderer( Context context ) : base( context ) { }

        #endregion

        #region ViewRenderer Overrides

        protected override void OnElementChanged( ElementChangedEventArgs<CameraView> e )
        {
            base.OnElementChanged( e );

            // The widget is created once, when an element is present and no native control exists.
            // Later element changes reuse it and keep the same detection handler.
            if ( Element != null && Control == null )
            {
                var widget = new CameraDetectorWidget( Context );
                widget.OnDetected += CameraWidget_OnDetected;
                SetNativeControl( widget );
            }
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );
        }

        #endregion

        /// <summary>
        /// The null-conditional call drops detections that arrive while no element is attached.
        /// </summary>
        private void CameraWidget_OnDetected( List<string> codes )
        {
            Element?.CameraDetectedCodes( codes );
        }
    }
}
