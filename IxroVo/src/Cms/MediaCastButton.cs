using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace IxroVo.Cms
{
    /// <summary>
    /// This is just a placeholder for the device platforms to replace with
    /// native / platform specific.
    /// </summary>
    public class MediaCastButton : View
    {
        /// <summary>
        /// The backing store for <see cref="TintColor"/> bindable property.
        /// </summary>
        private static readonly BindableProperty TintColorProperty =
            BindableProperty.Create( nameof( TintColor ), typeof( Color ), typeof( MediaCastButton ), default( Color ), BindingMode.OneWay );

        /// <summary>
        /// The color to display the icon in.
        /// </summary>
        private Color TintColor
        {
            // Both the property and its backing store are private, so this color cannot be set
            // from XAML or from outside the class.
            get => ( Color ) GetValue( TintColorProperty );
            set => SetValue( TintColorProperty, value );
        }
    }
}
