using IxroVo;

namespace IxroVo.Cms
{
    /// <summary>
    /// A ContentView that maintains an aspect ratio.
    /// </summary>
    public class RatioView : ContentView
    {
        /// <summary>
        /// Gets or sets the ratio.
        /// </summary>
        /// <value>
        /// The ratio.
        /// </value>
        public string Ratio { get; set; }

        /// <summary>
        /// Measures the initial desired size based on the constraints provided.
        /// </summary>
        /// <param name="widthConstraint">The width constraint in logical pixels.</param>
        /// <param name="heightConstraint">The height constraint in logical pixels.</param>
        /// <returns>The desired size as determined by the control.</returns>
        protected override Microsoft.Maui.Graphics.Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            var drawSize = base.MeasureOverride( widthConstraint, heightConstraint );
            // A negative parsed ratio is raised to 0. A zero ratio then gives zero width or
            // infinite height in the divisions below.
            var forcedRatio = Math.Max( 0, GetForcedRatio() );
            if ( !double.IsInfinity( widthConstraint ) && !double.IsInfinity( heightConstraint ) )
            {
                //
                // When both width and height constraints are defined, either scale to the height or resize just the width to get the same ratio size
                //
                if ( ( widthConstraint / heightConstraint ) >= forcedRatio )
                {
                    drawSize = new Microsoft.Maui.Graphics.Size( heightConstraint * forcedRatio, heightConstraint );
                }
                else
                {
                    drawSize = new Microsoft.Maui.Graphics.Size( widthConstraint, widthConstraint / forcedRatio );
                }
            }
            else if ( !double.IsInfinity( widthConstraint ) )
            {
                //
                // When the Width is infinite, but not the height, auto-grow the height
                //
                drawSize = new Microsoft.Maui.Graphics.Size( widthConstraint, widthConstraint / forcedRatio );
            }
            else if ( !double.IsInfinity( heightConstraint ) )
            {
                //
                // When the Height is infinite, but not width, auto-grow the width
                //
                drawSize = new Microsoft.Maui.Graphics.Size( heightConstraint * forcedRatio, heightConstraint );
            }

            // An explicit WidthRequest or HeightRequest overrides the computed size. Setting only
            // one of them can break the ratio.
            if (WidthRequest != -1 )
            {
                drawSize.Width = WidthRequest;
            }
            
            if ( HeightRequest != -1 )
            {
                drawSize.Height = HeightRequest;
            }

            return drawSize;
        }

        /// <summary>
        /// Gets the forced ratio for this view.
        /// </summary>
        /// <returns>A value that represents the aspect ratio.</returns>
        private double GetForcedRatio()
        {
            // Falls back to a square when AsAspectRatio returns null.
            return Ratio.AsAspectRatio() ?? 1.0;
        }
    }
}
