using System.Collections;
using System.Linq;

using IxroVo.Utilities.QR;

using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace IxroVo.Cms
{
    /// <summary>
    /// A control to display a two dimensional barcode on a mobile application.
    /// </summary>
    public class QRCode : BaseQRCode
    {
        private bool _trimQuietZone;

        /// <summary>
        /// Instantiates a new instance of the <see cref="QRCode"/> control.
        /// </summary>
        public QRCode()
        {
            Level = ECCLevel.M;
        }

        /// <summary>
        /// Called when we need to perform the processing to paint the surface
        /// with the QR Code.
        /// </summary>
        /// <param name="e">The arguments that describe the surface being painted.</param>
        protected override void OnPaintSurface( SKPaintSurfaceEventArgs e )
        {
            //
            // Hack to get rid of the QuietZone.
            //

            var data = ( QRCodeData ) GetType().BaseType.GetField( "data", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance ).GetValue( this );
            // The matrix is trimmed in place on the shared data object. Clearing the flag
            // afterwards keeps later repaints from cutting another 4 modules off each side.
            if ( _trimQuietZone )
            {
                data.ModuleMatrix.RemoveRange( 0, 4 );
                data.ModuleMatrix.RemoveRange( data.ModuleMatrix.Count - 4, 4 );
                for ( var i = 0; i < data.ModuleMatrix.Count; i++ )
                {
                    // Takes Count columns after the row removal so the matrix stays square. For
                    // example, 37 rows minus 8 leaves 29, and each row keeps columns 4 through 32.
                    var m = data.ModuleMatrix[i].Cast<bool>().Skip( 4 ).Take( data.ModuleMatrix.Count ).ToArray();
                    data.ModuleMatrix[i] = new BitArray( m );
                }

                _trimQuietZone = false;
            }

            // Clears to transparent so the parent's background shows around the code and behind
            // its light modules.
            e.Surface.Canvas.Clear( SKColors.Transparent );
            var qItemsClean = new QRCodeRenderer();

            try
            {
                qItemsClean.Paint.Color = Color.ToSKColor();
                // Draws the largest centered square that fits. For a 300×200 surface, m is 200 and
                // the code starts 50 pixels from the left.
                var m = Math.Min( e.Info.Width, e.Info.Height );
                var bounds = SKRect.Create( ( e.Info.Width - m ) / 2, ( e.Info.Height - m ) / 2, m, m );
                qItemsClean.Render( e.Surface.Canvas, bounds, data );
            }
            finally
            {
                // The renderer is disposed even if rendering throws, which releases its Skia
                // paint.
                qItemsClean?.Dispose();
            }
        }

        /// <summary>
        /// Measures the initial desired size based on the constraints provided.
        /// </summary>
        /// <param name="widthConstraint">The width constraint in logical pixels.</param>
        /// <param name="heightConstraint">The height constraint in logical pixels.</param>
        /// <returns>The desired size as determined by the control.</returns>
        protected override Microsoft.Maui.Graphics.Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            Microsoft.Maui.Graphics.Size size;

            // Always reports a square. When both constraints are finite it uses the smaller one,
            // otherwise the one finite side, and 250 if neither is finite.
            if ( !double.IsInfinity( widthConstraint ) && !double.IsInfinity( heightConstraint ) )
            {
                var sizeConstraint = Math.Min( widthConstraint, heightConstraint );
                size = new Microsoft.Maui.Graphics.Size( sizeConstraint, sizeConstraint );
            }
            else if ( !double.IsInfinity( widthConstraint ) )
            {
                size = new Microsoft.Maui.Graphics.Size( widthConstraint, widthConstraint );
            }
            else if ( !double.IsInfinity( heightConstraint ) )
            {
                size = new Microsoft.Maui.Graphics.Size( heightConstraint, heightConstraint );
            }
            else
            {
                // Shouldn't really happen. Just make it some reasonable size.
                size = new Microsoft.Maui.Graphics.Size( 250, 250 );
            }

            // DesiredSize is assigned here as well as returned, so it matches the returned size.
            DesiredSize = size;

            return size;
        }
    }
}
