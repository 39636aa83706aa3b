/*
 * Hosts a CameraDetectorWidget for a CameraView and passes each list of codes the widget detects
 * back to the view. The handler listens to the widget's OnDetected event while connected, and
 * disconnecting removes that subscription. On connect it also sets layer type None on the native
 * ViewGroup of the nearest enclosing Border, if that Border already has a handler.
 */
using System.Collections.Generic;

using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using IxroVo.Droid.Widgets;
using Microsoft.Maui;
using Android.Graphics;
using Android.Views;

namespace IxroVo.Handlers
{
    public class CameraViewHandler : ViewHandler<UI.Views.CameraView, CameraDetectorWidget>
    {
        protected override CameraDetectorWidget CreatePlatformView()
        {
            var widget = new CameraDetectorWidget( Context );

            return widget;
        }

        protected override void ConnectHandler( CameraDetectorWidget platformView )
        {
            platformView.OnDetected += CameraDetectorWidget_OnDetected;
            var border = VirtualView.ClosestAncestor<Microsoft.Maui.Controls.Border>();

            if (border != null)
            {
                // The Border may not have a handler yet; the check skips it in that case and
                // guards the platform view type.
                if (border.Handler?.PlatformView is ViewGroup group)
                {
                    group.SetLayerType( LayerType.None, null );
                }
            }

            base.ConnectHandler(platformView);
        }

        protected override void DisconnectHandler( CameraDetectorWidget platformView )
        {
            // Unsubscribing stops the widget from calling back into a handler whose view is gone.
            platformView.OnDetected -= CameraDetectorWidget_OnDetected;

            base.DisconnectHandler( platformView );
        }

        private void CameraDetectorWidget_OnDetected( List<string> obj )
        {
            // The null check drops detections that arrive while no view is attached.
            VirtualView?.CameraDetectedCodes( obj );
        }

        /// <summary>
        /// Adds no mappings beyond ViewHandler.ViewMapper.
        /// </summary>
        public static PropertyMapper<UI.Views.CameraView, CameraViewHandler> CameraViewMapper = new PropertyMapper<UI.Views.CameraView, CameraViewHandler>( ViewHandler.ViewMapper )
        {
        };

        public CameraViewHandler()
            : base( CameraViewMapper, ViewHandler.ViewCommandMapper )
        {
        }
    }
}
