using System.Collections.Generic;

using Android.Content;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Views;
using Android.Util;
using Android.Content.Res;
using Android.Gms.Common.Images;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// A custom view group that handles showing the camera feed and detecting QR Codes.
    /// </summary>
    public class CameraDetectorWidget : ViewGroup
    {
        /// <summary>
        /// Bridges the surface lifecycle to the widget; the camera can be started only while a
        /// surface exists.
        /// </summary>
        private class SurfaceHolderCallback : Java.Lang.Object, ISurfaceHolderCallback
        {
            private CameraDetectorWidget Widget;

            public SurfaceHolderCallback( CameraDetectorWidget widget )
            {
                Widget = widget;
            }

            public void SurfaceChanged( ISurfaceHolder holder, Android.Graphics.Format format, int width, int height )
            {
            }

            public void SurfaceCreated( ISurfaceHolder holder )
            {
                Widget.SurfaceAvailable = true;

                try
                {
                    // Start failures here, for example when camera access is missing or the camera
                    // is busy, are swallowed, and the preview simply does not appear.
                    Widget.StartIfReady();
                }
                catch ( System.Exception ) { }
            }

            public void SurfaceDestroyed( ISurfaceHolder holder )
            {
                // The camera is stopped and a start is requested again, so the next start waits for a new surface.
                Widget.SurfaceAvailable = false;
                Widget._cameraSource?.Stop();
                Widget._startRequested = true;
            }
        }

        /// <summary>
        /// Passes the decoded display values of every barcode in each detection frame to a C#
        /// event.
        /// </summary>
        private class DetectorProcessor : Java.Lang.Object, Detector.IProcessor
        {
            /// <summary>
            /// Called when one or more barcodes are detected by the camera.
            /// </summary>
            public event System.Action<List<string>> OnDetected;

            public void ReceiveDetections( Detector.Detections detections )
            {
                SparseArray barcodes = detections.DetectedItems;

                // Empty frames raise no event, so listeners only ever receive a non-empty list.
                // The list can still come out empty if no item is a Barcode.
                if ( barcodes.Size() != 0 )
                {
                    List<string> codes = new List<string>();

                    for ( int i = 0; i < barcodes.Size(); i++ )
                    {
                        var barcode = barcodes.ValueAt( i ) as Barcode;

                        if ( barcode != null )
                        {
                            codes.Add( barcode.DisplayValue );
                        }
                    }

                    // The detector calls this on its own thread, not the UI thread, so handlers
                    // must marshal any UI work.
                    OnDetected?.Invoke( codes );
                }
            }

            /// <summary>
            /// Called when the processor is released.
            /// </summary>
            public void Release()
            {
            }
        }

        //
        // Indicates whether we should automatically try to start the camera preview
        // once the surface is available.
        //
        private bool _startRequested = true;

        /// <summary>
        /// Holds the barcode detector used to detecting codes.
        /// </summary>
        private BarcodeDetector _barcodeDetector;

        /// <summary>
        /// Holds the camera source used to show the camera feed.
        /// </summary>
        private CameraSource _cameraSource;

        /// <summary>
        /// Holds the surface view that the camera source uses.
        /// </summary>
        private SurfaceView _surfaceView;

        /// <summary>
        /// Used to know that we have a valid surface holder to pass to the camera source.
        /// </summary>
        private bool SurfaceAvailable;

        /// <summary>
        /// Called when one or more barcodes are detected by the camera.
        /// </summary>
        public event System.Action<List<string>> OnDetected;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraDetectorWidget" /> class.
        /// </summary>
        /// <param name="context">The context the view will reside in.</param>
        public CameraDetectorWidget( Context context ) : base( context )
        {
            // Configure the barcode detector and listen for system events.
            _barcodeDetector = new BarcodeDetector.Builder( Context )
                                        .SetBarcodeFormats( BarcodeFormat.QrCode )
                                        .Build();

            // The detector has only QR codes enabled, so other barcode types are never reported.
            var detectorProcessor = new DetectorProcessor();
            detectorProcessor.OnDetected += DetectProcessor_OnDetected;
            _barcodeDetector.SetProcessor( detectorProcessor );

            // Create the view we will use for the camera input.
            _surfaceView = new SurfaceView( Context );
            _surfaceView.Holder.AddCallback( new SurfaceHolderCallback( this ) );
            AddView( _surfaceView );

            // In the constructor the surface does not exist yet, so this only builds the camera
            // source and leaves a start pending.
            Restart();
        }

        /// <summary>
        /// Needed to restart the camera to fix weird rendering issues after screen orientation change
        /// </summary>
        private void Restart()
        {
            // A start is requested again first so that the new source starts as soon as a surface
            // is available.
            _startRequested = true;

            if ( _cameraSource != null )
            {
                // The previous source is stopped and disposed before it is replaced, so the camera
                // is released before it is claimed again.
                _cameraSource.Stop();
                _cameraSource.Dispose();
            }

            // The camera source must be created after we get a valid surface holder.
            _cameraSource = new CameraSource.Builder( Context, _barcodeDetector )
                                        .SetRequestedPreviewSize( 1280, 720 )
                                        .SetAutoFocusEnabled( true )
                                        .SetFacing( CameraFacing.Back )
                                        .SetRequestedFps( 15.0f )
                                        .Build();

            StartIfReady();
        }

        private void StartIfReady()
        {
            // The source is started at most once for each request; the flag prevents a second
            // Start on the same source from later layouts or surface callbacks.
            if ( _startRequested && SurfaceAvailable )
            {
                _cameraSource.Start( _surfaceView.Holder );
                _startRequested = false;
            }
        }

        protected override void OnLayout( bool changed, int l, int t, int r, int b )
        {
            // These sizes are used until the camera reports a preview size, which happens only
            // after it has started.
            var width = 320;
            var height = 240;

            if ( _cameraSource != null )
            {
                Android.Gms.Common.Images.Size size = _cameraSource.PreviewSize;
                if ( size != null )
                {
                    width = size.Width;
                    height = size.Height;
                }
            }

            // Need to inverse when phone is in Portrait
            if ( Context.Resources.Configuration.Orientation == Orientation.Portrait )
            {
                int temp = width;
                width = height;
                height = temp;
            }

            int layoutWidth = r - l;
            int layoutHeight = b - t;

            int left = 0;
            int top = 0;
            int childWidth = layoutWidth;
            // The child fills the width and keeps the preview's aspect ratio. For example, a 1080
            // px width with a 720×1280 preview gives a height of 1920.
            int childHeight = ( int ) ( ( ( float ) layoutWidth / ( float ) width ) * height );

            // If the child is taller than the layout, center it vertically.
            if ( childHeight > layoutHeight )
            {
                // A negative top crops the extra height equally above and below. For example, 1920
                // in a 1600 layout gives top = -160.
                top = -( ( int ) ( ( childHeight - layoutHeight ) / 2f ) );
            }

            for ( var i = 0; i < ChildCount; i++ )
            {
                var child = GetChildAt( i );

                // Layout takes right and bottom coordinates, so the offsets are added to keep the
                // child's size at childWidth by childHeight.
                child.Layout( left, top, left + childWidth, top + childHeight );
            }

            var twoInts = new int[2];
            GetLocationOnScreen( twoInts );

            try
            {
                // A start attempt on every layout covers the case where the surface appeared
                // before a start was requested; failures are swallowed as in SurfaceCreated.
                StartIfReady();
            }
            catch { }
        }

        protected override void OnConfigurationChanged( Configuration newConfig )
        {
            base.OnConfigurationChanged( newConfig );

            // The camera source is rebuilt so that the preview orientation and size are taken
            // again for the new configuration.
            Restart();
        }

        /// <summary>
        /// Handles the OnDetected event of the DetectorProcessor control.
        /// </summary>
        /// <param name="codes">The codes that were detected.</param>
        private void DetectProcessor_OnDetected( List<string> codes )
        {
            OnDetected?.Invoke( codes );
        }
    }
}
