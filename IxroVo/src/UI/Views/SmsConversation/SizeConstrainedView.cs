namespace IxroVo.UI.Views.SmsConversation
{
    /// <summary>
    /// Provides a View that can be constrained to a specific width and height
    /// when measuring the content.
    /// </summary>
    internal class SizeConstrainedView : ContentView
    {
        protected override Size MeasureOverride( double widthConstraint, double heightConstraint )
        {
            // Infinity means no limit in that direction, so the incoming constraint passes through
            // unchanged.
            if ( !double.IsInfinity( ConstrainedWidth ) )
            {
                // The smaller limit wins. An unbounded incoming width takes the constrained width,
                // so the child gets a finite limit.
                if ( double.IsInfinity( widthConstraint ) || widthConstraint > ConstrainedWidth )
                {
                    widthConstraint = ConstrainedWidth;
                }
            }

            if ( !double.IsInfinity( ConstrainedHeight ) )
            {
                if ( double.IsInfinity( heightConstraint ) || heightConstraint > ConstrainedHeight )
                {
                    heightConstraint = ConstrainedHeight;
                }
            }

            // Only measuring is limited. Arrangement still uses whatever bounds the parent gives.
            return base.MeasureOverride( widthConstraint, heightConstraint );
        }
        /// <summary>
        /// Gets or sets the width to constrain the measurement to.
        /// </summary>
        public double ConstrainedWidth { get; set; } = double.PositiveInfinity;

        /// <summary>
        /// Gets or sets the height to constrain the measurement to.
        /// </summary>
        public double ConstrainedHeight { get; set; } = double.PositiveInfinity;
    }
}
