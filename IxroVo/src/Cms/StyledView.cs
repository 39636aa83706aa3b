using Microsoft.Maui.Controls.Shapes;

namespace IxroVo.Cms
{
    /// <summary>
    /// A content view whose corners CSS can round through <c>rock-border-radius</c>; the
    /// content is clipped to the rounded shape.
    /// </summary>
    public class StyledView : ContentView
    {
        /// <summary>
        /// The backing property for <see cref="CornerRadius"/>.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create( nameof( CornerRadius ), typeof( CornerRadius ), typeof( StyledView ), new CornerRadius(), propertyChanged: ( b, o, n ) => ( ( StyledView ) b ).UpdateClip() );

        /// <summary>
        /// Gets or sets the radius of the corners.
        /// </summary>
        public CornerRadius CornerRadius
        {
            get => ( CornerRadius ) GetValue( CornerRadiusProperty );
            set => SetValue( CornerRadiusProperty, value );
        }

        /// <inheritdoc/>
        protected override void OnSizeAllocated( double width, double height )
        {
            base.OnSizeAllocated( width, height );
            UpdateClip();
        }

        private void UpdateClip()
        {
            Clip = CornerRadius == new CornerRadius() || Width <= 0 || Height <= 0
                ? null
                : new RoundRectangleGeometry( CornerRadius, new Rect( 0, 0, Width, Height ) );
        }
    }
}
