using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using IxroVo.Media;

namespace IxroVo.UI.Views
{
    /// <summary>
    /// A canvas that shows an image under a fixed square crop frame; the user pans and pinches the
    /// image, and the part inside the frame is exported as a JPEG.
    /// </summary>
    public class ImageCrop : SKCanvasView
    {
        #region Fields

        /// <summary>
        /// The current action the crop control is performing.
        /// </summary>
        private CropAction _currentAction = CropAction.None;

        /// <summary>
        /// The image that is being cropped.
        /// </summary>
        private SKImage _image = null;

        /// <summary>
        /// A rectangle that defines the cropping area in the canvas
        /// </summary>
        private SKRect _cropRect = new SKRect();

        /// <summary>
        /// The offset that these image is currently being panned by
        /// </summary>
        private SKPoint _imagePanOffset = new SKPoint( 0, 0 );

        /// <summary>
        /// The starting offset at which image panning began.
        /// </summary>
        private SKPoint _imagePanBaseOffset = new SKPoint( 0, 0 );

        /// <summary>
        /// The current scale factor being used to scale this image
        /// </summary>
        private float _imageScaleFactor = 1.0f;

        /// <summary>
        /// A time in which the next gesture event may occur.
        /// Gives an input "overshoot" when changing gesture tyoes
        /// </summary>
        private DateTimeOffset _debounceTime = DateTimeOffset.Now;

        /// <summary>
        /// The device pixel density
        /// </summary>
        private readonly float _density = ( float ) AppState.Current.DeviceData.Density;

        #endregion

        #region Constants

        /// <summary>
        /// The width of the cropping square.
        /// </summary>
        private float _cropStrokeWidth = 8 * ( float ) AppState.Current.DeviceData.Density;

        /// <summary>
        /// The inset of the cropping square from the side of the view
        /// </summary>
        private float _cropInsetWidth = 40 * ( float ) AppState.Current.DeviceData.Density;

        /// <summary>
        /// The minimum scale of this image.
        /// </summary>
        private float _minScale = float.MinValue;

        /// <summary>
        /// The maximum scale of this image.
        /// </summary>
        private float _maxScale = float.MaxValue;

        #endregion

        /// <summary>
        /// Creates a new <see cref="ImageCrop"/>.
        /// </summary>
        public ImageCrop()
        {
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += PanGesture_PanUpdated;

            GestureRecognizers.Add( panGesture );

            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;

            GestureRecognizers.Add( pinchGesture );
        }

        #region Implementation

        /// <inheritdoc/>
        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height );

            if ( _image != null )
            {
                // The crop square depends on the view size, so each new size rebuilds it and
                // resets the zoom and position of the image.
                UpdateClampValues();
            }
        }

        /// <summary>
        /// Updates the clamp values.
        /// </summary>
        private void UpdateClampValues()
        {
            // Gesture values and view sizes are in device-independent units, while the canvas
            // draws in pixels, so every layout value is multiplied by the density.
            float canvasWidth = ( float ) ( Width * AppState.Current.DeviceData.Density );
            float canvasHeight = ( float ) ( Height * AppState.Current.DeviceData.Density );

            // The crop area is a square whose side is the smaller of the inset width and the inset
            // height; for example, 1080 by 1920 pixels with a 120 pixel inset gives an 840 pixel
            // square.
            _cropRect = new SKRect( 0, 0, Math.Min( canvasWidth - ( _cropInsetWidth * 2 ), canvasHeight - ( _cropInsetWidth * 2 ) ), Math.Min( canvasWidth - ( _cropInsetWidth * 2 ), canvasHeight - ( _cropInsetWidth * 2 ) ) );
            _cropRect.Offset( ( canvasWidth - _cropRect.Width ) / 2, ( canvasHeight - _cropRect.Height ) / 2 );

            // The minimum scale is the larger of the two ratios, so the image always covers the
            // whole square and no empty edge can show inside the crop.
            _minScale = Math.Max( _cropRect.Width / _image.Width, _cropRect.Height / _image.Height );

            _imageScaleFactor = _minScale;
            // The image starts at its minimum scale and centered on the crop square.
            _imagePanOffset = new SKPoint( _cropRect.Left - ( ( _image.Width * _imageScaleFactor ) - _cropRect.Width ) / 2f, _cropRect.Top - ( ( _image.Height * _imageScaleFactor ) - _cropRect.Height ) / 2f );

            ClampValues();

            InvalidateSurface();
        }

        /// <summary>
        /// Clamps current image values to ensure that the user can pan and position themselves properly.
        /// </summary>
        private void ClampValues()
        {
            // The scale is clamped before the offsets, because the lower offset limits depend on
            // the scaled image size.
            _imageScaleFactor = Math.Min( _imageScaleFactor, _maxScale );
            _imageScaleFactor = Math.Max( _imageScaleFactor, _minScale );

            // The offset may not move past the crop square's top-left corner, so the image's
            // top-left edge can never enter the crop area.
            _imagePanOffset.X = Math.Min( _imagePanOffset.X, _cropRect.Left );
            _imagePanOffset.Y = Math.Min( _imagePanOffset.Y, _cropRect.Top );

            if ( _image != null )
            {
                // The right and bottom edges of the scaled image are also kept at or beyond the
                // crop square, which together with the limits above keeps the square fully
                // covered.
                _imagePanOffset.X = Math.Max( _imagePanOffset.X, _cropRect.Right - _image.Width * _imageScaleFactor );
                _imagePanOffset.Y = Math.Max( _imagePanOffset.Y, _cropRect.Bottom - _image.Height * _imageScaleFactor );
            }
        }

        /// <inheritdoc/>
        protected override void OnPaintSurface( SKPaintSurfaceEventArgs e )
        {
            base.OnPaintSurface( e );

            if ( _image != null )
            {
                var canvas = e.Surface.Canvas;

                canvas.Clear();

                var destRect = new SKRect( _imagePanOffset.X, _imagePanOffset.Y, _imagePanOffset.X + _imageScaleFactor * _image.Width, _imagePanOffset.Y + _imageScaleFactor * _image.Height );

                canvas.DrawImage( _image, destRect );

                // Inset by stroke half to keep stroke within canvas
                using ( var paint = new SKPaint() )
                {
                    var cropStrokeRect = new SKRect( _cropRect.Left, _cropRect.Top, _cropRect.Right, _cropRect.Bottom );
                    // Each inset of half the stroke width keeps the border inside the crop area;
                    // the second inset pulls the grid lines in from the border.
                    cropStrokeRect.Inflate( -_cropStrokeWidth / 2, -_cropStrokeWidth / 2 );

                    paint.Color = new SKColor( 180, 180, 180, 128 );
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = _cropStrokeWidth;

                    canvas.DrawRect( cropStrokeRect, paint );

                    // The grid spacing comes from the full crop width while the lines start from
                    // the inset rectangle, so the thirds are measured against the full square, not
                    // the reduced one.
                    float gridSpacing = _cropRect.Width * 0.333f;

                    cropStrokeRect.Inflate( -_cropStrokeWidth / 2, -_cropStrokeWidth / 2 );

                    paint.Color = new SKColor( 180, 180, 180, 96 );
                    paint.StrokeWidth = _cropStrokeWidth / 2;

                    canvas.DrawLine( cropStrokeRect.Left + gridSpacing, cropStrokeRect.Top, cropStrokeRect.Left + gridSpacing, cropStrokeRect.Bottom, paint );
                    canvas.DrawLine( cropStrokeRect.Left + ( gridSpacing * 2 ), cropStrokeRect.Top, cropStrokeRect.Left + ( gridSpacing * 2 ), cropStrokeRect.Bottom, paint );

                    canvas.DrawLine( cropStrokeRect.Left, cropStrokeRect.Top + gridSpacing, cropStrokeRect.Right, cropStrokeRect.Top + gridSpacing, paint );
                    canvas.DrawLine( cropStrokeRect.Left, cropStrokeRect.Top + ( gridSpacing * 2 ), cropStrokeRect.Right, cropStrokeRect.Top + ( gridSpacing * 2 ), paint );

                    var cropStrokeFillRect = new SKRect( _cropRect.Left, _cropRect.Top, _cropRect.Right, _cropRect.Bottom );
                    // The clip excludes the crop square, so the dark overlay dims only the area
                    // outside it.
                    canvas.ClipRect( cropStrokeFillRect, SKClipOperation.Difference );

                    using ( var blackoutPaint = new SKPaint { Color = new SKColor( 0, 0, 0, 160 ) } )
                    {
                        canvas.DrawRect( new SKRect( 0, 0, e.Info.Width, e.Info.Height ), blackoutPaint );
                    }
                }

                canvas.Flush();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the image.
        /// </summary>
        /// <param name="stream">The image stream.</param>
        public void SetImageData( System.IO.Stream stream )
        {
            using ( var streamData = SKData.Create( stream ) )
            using ( var codec = SKCodec.Create( streamData ) )
            {
                var bitmap = SKBitmap.Decode( codec );

                // Adjust the bitmap for its encoded orientation
                bitmap = bitmap.BitmapWithEncodedOrientation( codec.EncodedOrigin );

                _image = SKImage.FromBitmap( bitmap );

                // When the view has not been sized yet, OnSizeAllocated sets up the clamp values
                // later.
                if ( Width > 0 && Height > 0 )
                {
                    UpdateClampValues();
                }
            }
        }

        /// <summary>
        /// Gets the cropped image data.
        /// </summary>
        public Stream GetCroppedImageData( int? maxSize )
        {
            // The output size is the crop square in source image pixels; for example, an 840 pixel
            // square at scale 2 gives a 420 by 420 bitmap.
            var imageBitmap = new SKBitmap( ( int ) ( _cropRect.Width / _imageScaleFactor ), ( int ) ( _cropRect.Height / _imageScaleFactor ), true );

            // Bitmap draw starts at upper-left-corner (clips from center, using the original draw rect when cropping to crop rect)
            using ( var canvas = new SKCanvas( imageBitmap ) )
            {
                // This offset is the image's position relative to the crop square in source
                // pixels; it is zero or negative after clamping, which shifts the chosen region to
                // the bitmap origin.
                var panOffsetX = ( _imagePanOffset.X - _cropRect.Left ) / _imageScaleFactor;
                var panOffsetY = ( _imagePanOffset.Y - _cropRect.Top ) / _imageScaleFactor;

                // Drawing PanOffset at negative offset
                canvas.DrawImage( _image, new SKPoint( panOffsetX, panOffsetY ) );
                canvas.Flush();

                if ( maxSize != null && ( imageBitmap.Width > maxSize || imageBitmap.Height > maxSize ) )
                {
                    // Both sides are resized to maxSize, which keeps the shape only because the
                    // crop is square.
                    imageBitmap = imageBitmap.Resize( imageBitmap.Info.WithSize( maxSize.Value, maxSize.Value ), SKFilterQuality.High );
                }

                using ( var scaledImage = SKImage.FromBitmap( imageBitmap ) )
                using ( var encodeData = scaledImage.Encode( SKEncodedImageFormat.Jpeg, 80 ) )
                {
                    var stream = new System.IO.MemoryStream();
                    encodeData.SaveTo( stream );

                    // The stream is rewound so the caller reads the JPEG from the start.
                    stream.Position = 0;

                    return stream;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles a change to the pinch gesture
        /// </summary>
        private void PinchGesture_PinchUpdated( object sender, PinchGestureUpdatedEventArgs e )
        {
            // Ignore incoming events when the action doesn't match
            if ( e.Status == Microsoft.Maui.GestureStatus.Started && _currentAction == CropAction.None )
            {
                // A gesture can start only 100 ms or more after the last one ended, so a pinch
                // that leaves a trailing pan does not start a new action straight away.
                if ( DateTimeOffset.Now - _debounceTime >= TimeSpan.FromMilliseconds( 100 ) )
                {
                    _currentAction = CropAction.Scale;
                }
            }

            // Only continue after we've verified this is the active gesture
            if ( _currentAction == CropAction.Scale )
            {
                if ( e.Status == Microsoft.Maui.GestureStatus.Running && _image != null )
                {
                    var speedMultiplier = 2.0f;
                    var previousImageSize = new SKSize( _image.Width * _imageScaleFactor, _image.Height * _imageScaleFactor );

                    // Each update adds the raw change in scale, doubled; for example, an e.Scale
                    // of 1.05 adds 0.05 to the current scale factor.
                    _imageScaleFactor += ( float ) ( ( e.Scale - 1.0f ) / 2.0f * speedMultiplier );

                    var currentImageSize = new SKSize( _image.Width * _imageScaleFactor, _image.Height * _imageScaleFactor );

                    // Shifting by half the change in size zooms around the image's center rather
                    // than its top-left corner.
                    _imagePanOffset.X -= ( currentImageSize.Width - previousImageSize.Width ) / 2.0f;
                    _imagePanOffset.Y -= ( currentImageSize.Height - previousImageSize.Height ) / 2.0f;

                    ClampValues();
                    InvalidateSurface();
                }
                else if ( e.Status == Microsoft.Maui.GestureStatus.Completed || e.Status == Microsoft.Maui.GestureStatus.Canceled )
                {
                    _debounceTime = DateTimeOffset.Now;
                    _currentAction = CropAction.None;
                }
                else
                {
                    // Ignore other cases since there's no implicit interaction state.
                }
            }
        }

        /// <summary>
        /// Handles a change to the pan gesture
        /// </summary>
        private void PanGesture_PanUpdated( object sender, Microsoft.Maui.Controls.PanUpdatedEventArgs e )
        {
            // Ignore incoming events when the action doesn't match the one started
            if ( e.StatusType == Microsoft.Maui.GestureStatus.Started && _currentAction == CropAction.None )
            {
                if ( DateTimeOffset.Now - _debounceTime >= TimeSpan.FromMilliseconds( 100 ) )
                {
                    _currentAction = CropAction.Pan;

                    // Pan totals are measured from the start of the gesture, so the offset at the
                    // start is saved and each update adds the running total to it.
                    _imagePanBaseOffset = _imagePanOffset;
                }
            }

            // Only continue after we've verified this is the active gesture
            if ( _currentAction == CropAction.Pan )
            {
                if ( e.StatusType == Microsoft.Maui.GestureStatus.Running )
                {
                    _imagePanOffset.X = _imagePanBaseOffset.X + ( float ) e.TotalX * _density;
                    _imagePanOffset.Y = _imagePanBaseOffset.Y + ( float ) e.TotalY * _density;

                    ClampValues();
                    InvalidateSurface();
                }
                else if ( e.StatusType == Microsoft.Maui.GestureStatus.Completed || e.StatusType == Microsoft.Maui.GestureStatus.Canceled )
                {
                    _debounceTime = DateTimeOffset.Now;
                    _currentAction = CropAction.None;
                }
                else
                {
                    // Ignore other cases since there's no implicit interaction state.
                }
            }
        }

        #endregion

        #region Nested

        private enum CropAction
        {
            None,
            Pan,
            Scale
        }

        #endregion
    }
}
