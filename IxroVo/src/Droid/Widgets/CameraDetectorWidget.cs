/*
 * Shows a back-camera preview in a SurfaceView and scans it for QR codes with the Play Services
 * Vision barcode detector, raising OnDetected with the decoded display values. The camera source
 * starts only once a start has been requested and the surface exists. Restart, SurfaceCreated and
 * OnLayout each call StartIfReady, so whichever of them runs last actually starts it.
 * SurfaceDestroyed stops the camera and re-arms the request. Detections arrive through a nested
 * processor and are forwarded by the widget's own event.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Gms.Common.Images;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Interop;

namespace IxroVo.Droid.Widgets
{
    public class CameraDetectorWidget : ViewGroup
    {
        #region Events

        /// <summary>
        /// Raised with the display values collected from a detection pass that had at least one
        /// item.
        /// </summary>
        public event Action<List<string>> OnDetected;

        #endregion

        #region Fields

        /// <summary>
        /// Starts true so the first surface creation can start the camera. Restart and
        /// SurfaceDestroyed set it back to true, and it is cleared only after Start returns.
        /// </summary>
        private bool _startRequested = true;

        Android.Gms.Vision.Barcodes.BarcodeDetector _barcodeDetector;
        Android.Gms.Vision.CameraSource _cameraSource;

        SurfaceView _surfaceView;

        /// <summary>
        /// Set and cleared by SurfaceHolderCallback; while false, StartIfReady does nothing.
        /// </summary>
        bool _surfaceAvailable = false;

        #endregion

        #region Constructors

        public CameraDetectorWidget( Context context )
            : base( context )
        {
            // The detector recognises only the QR code format.
            _barcodeDetector = new BarcodeDetector.Builder( Context )
                .SetBarcodeFormats( BarcodeFormat.QrCode )
                .Build();

            var detectProcessor = new DetectorProcessor();
            detectProcessor.OnDetected += DetectProcessor_OnDetected;

            _barcodeDetector.SetProcessor( detectProcessor );

            _surfaceView = new SurfaceView( Context );
            // The callback keeps a reference to this widget so it can update the surface flag and
            // camera state.
            _surfaceView.Holder.AddCallback( new SurfaceHolderCallback( this ) );

            AddView( _surfaceView );
            // The surface is normally not created yet, so this builds the first camera source and
            // the actual start waits for SurfaceCreated.
            Restart();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stops and disposes any previous source, then builds a new one. It requests a 1280x720
        /// preview at 15 fps with autofocus on the back camera, and starts it only if the surface
        /// already exists.
        /// </summary>
        void Restart()
        {
            _startRequested = true;

            if ( _cameraSource != null )
            {
                _cameraSource.Stop();
                _cameraSource.Dispose();
            }

            _cameraSource = new CameraSource.Builder( Context, _barcodeDetector )
                .SetRequestedPreviewSize( 1280, 720 )
                .SetAutoFocusEnabled( true )
                .SetFacing( CameraFacing.Back )
                .SetRequestedFps( 15.0f )
                .Build();

            StartIfReady();
        }

        /// <summary>
        /// Start can throw, which is why the callers in OnLayout and SurfaceCreated wrap it.
        /// Because the flag clears only after Start returns, a failed start stays requested.
        /// </summary>
        private void StartIfReady()
        {
            if ( _startRequested && _surfaceAvailable )
            {
                _cameraSource.Start( _surfaceView.Holder );
                _startRequested = false;
            }
        }

        protected override void OnLayout( bool changed, int l, int t, int r, int b )
        {
            // These fallback dimensions set the aspect ratio while no source or preview size is
            // known yet.
            int previewWidth = 320;
            int previewHeight = 240;

            if ( _cameraSource != null )
            {
                var size = _cameraSource.PreviewSize;
                if ( size != null )
                {
                    previewWidth = size.Width;
                    previewHeight = size.Height;
                }
            }

            // Swap width and height sizes when in portrait, since it will be rotated
            if ( Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait )
            {
                int tmp = previewWidth;
                previewWidth = previewHeight;
                previewHeight = tmp;
            }

            var viewWidth = r - l;
            var viewHeight = b - t;

            int childWidth;
            int childHeight;
            int childXOffset = 0;
            int childYOffset = 0;

            childWidth = viewWidth;
            // The child fills the view width, and its height keeps the preview aspect. For
            // example, a portrait 720x1280 preview in a 1080x1800 view gives 1080/720*1280 = 1920.
            childHeight = (int)((float)viewWidth / (float)previewWidth * previewHeight);

            if ( childHeight > viewHeight )
            {
                // A taller child is shifted up by half the excess so it is cropped equally top and
                // bottom; in the example above, (1920-1800)/2 gives an offset of -60. A shorter
                // child stays at the top.
                childYOffset = -( int ) ( ( ( float ) childHeight - viewHeight) / 2f);
            }

            for ( int i = 0; i < ChildCount; i++ )
            {
                // Layout takes right and bottom edges, so the offsets are added to keep the
                // child's size at childWidth by childHeight.
                GetChildAt( i ).Layout( childXOffset, childYOffset, childXOffset + childWidth, childYOffset + childHeight );
            }

            int[] location = new int[2];
            GetLocationOnScreen( location );

            // Any layout pass gives the camera another chance to start, and exceptions from Start
            // are swallowed so layout completes.
            try
            {
                StartIfReady();
            }
            catch ( Exception ex )
            {
                // Ignore
            }
        }

        #endregion

        #region Base Method Overrides

        protected override void OnConfigurationChanged( Android.Content.Res.Configuration newConfig )
        {
            base.OnConfigurationChanged( newConfig );

            // Rebuilds the camera source on any configuration change. The new source starts at
            // once if the surface is available, otherwise when it is created.
            Restart();
        }

        #endregion

        #region Event Handlers

        void DetectProcessor_OnDetected( List<string> codes )
        {
            if ( OnDetected != null )
            {
                OnDetected( codes );
            }
        }

        #endregion

        #region Helper Classes

        class DetectorProcessor : Java.Lang.Object, Detector.IProcessor
        {
            public event Action<List<string>> OnDetected;

            public void ReceiveDetections( Detector.Detections detections )
            {
                var barcodes = detections.DetectedItems;
                // Passes with no items raise nothing. Items that are not Barcode instances are
                // skipped, so the list may be shorter than the item count.
                if ( barcodes.Size() != 0 )
                {
                    var codeList = new List<string>();

                    for ( int i = 0; i < barcodes.Size(); i++ )
                    {
                        var obj = barcodes.ValueAt( i ) as Barcode;
                        if ( obj != null )
                        {
                            codeList.Add( obj.DisplayValue );
                        }
                    }

                    OnDetected?.Invoke( codeList );
                }
            }

            public void Release()
            {
            }
        }

        class SurfaceHolderCallback : Java.Lang.Object, Android.Views.ISurfaceHolderCallback
        {
            private readonly CameraDetectorWidget _widget;

            public SurfaceHolderCallback( CameraDetectorWidget widget )
            {
                _widget = widget;
            }

            public void SurfaceChanged( ISurfaceHolder holder, [GeneratedEnum] Android.Graphics.Format format, int width, int height )
            {
            }

            /// <summary>
            /// Marks the surface ready and tries the pending start. An exception is swallowed and
            /// leaves _startRequested true for a later attempt.
            /// </summary>
            public void SurfaceCreated( ISurfaceHolder holder )
            {
                _widget._surfaceAvailable = true;

                try
                {
                    _widget.StartIfReady();
                }
                catch ( System.Exception ex )
                {
                }
            }

            /// <summary>
            /// Stops the source without disposing it and re-arms the request, so the same source
            /// restarts when a new surface is created.
            /// </summary>
            public void SurfaceDestroyed( ISurfaceHolder holder)
            {
                _widget._surfaceAvailable = false;
                _widget._cameraSource.Stop();
                _widget._startRequested = true;
            }
        }

        #endregion
    }
}
