namespace IxroVo.Cms
{
    /// <summary>
    /// A view cell of the application, a type that platform code can render in its own way.
    /// </summary>
    public class ViewCell : Microsoft.Maui.Controls.ViewCell
    {
        /// <summary>
        /// The backing property for <see cref="SelectedBackgroundColor"/>.
        /// </summary>
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create( nameof( SelectedBackgroundColor ), typeof( Color ), typeof( ViewCell ), null );

        /// <summary>
        /// Gets or sets the background color the platform shows while the cell is selected.
        /// </summary>
        public Color SelectedBackgroundColor
        {
            get => ( Color ) GetValue( SelectedBackgroundColorProperty );
            set => SetValue( SelectedBackgroundColorProperty, value );
        }
    }
}
